using UnityEngine;

/// <summary>
/// Shows a webcam feed on a plane and resizes it to the feed's aspect ratio once.
/// </summary>
public class VideoCamera : MonoBehaviour {

	private MeshRenderer videoCameraPlaneMeshRenderer;
	public WebCamTexture webcamTexture;
	private bool isUsingFrontCamera = false;
	//avoid to resize texture each frame
	private bool cameraSizeReady = false;

	void Start () {
		cameraSizeReady = false;
		//get mesh of the cam
		videoCameraPlaneMeshRenderer = GetComponent<MeshRenderer>();
		//camera off
		videoCameraPlaneMeshRenderer.enabled = false;
	}

	void Update(){

		//adapt dynamically the size of the cam depending of the ratio
		if (webcamTexture != null && cameraSizeReady == false && webcamTexture.width > 100) {
			cameraSizeReady = true;
			float output;
			// The ratio is always at most 1, e.g. 1920x1080 gives 0.5625, which shrinks the z
			// scale.
			if(webcamTexture.width > webcamTexture.height){
				output = (float) webcamTexture.height / (float)webcamTexture.width;
			}else{
				output = (float) webcamTexture.width / (float)webcamTexture.height;
			}
			
			videoCameraPlaneMeshRenderer.transform.localScale = new Vector3(videoCameraPlaneMeshRenderer.transform.localScale.x,
			                                                                videoCameraPlaneMeshRenderer.transform.localScale.y,
			                                                                videoCameraPlaneMeshRenderer.transform.localScale.z * output);
		}
	}

	//Init
	public void init(bool useFrontCamera){

		//list the webcam devices
		WebCamDevice[] devices = WebCamTexture.devices;

		//if we want the front camera
		if (useFrontCamera) {
			// With several front cameras the last one found wins; each pass makes a new texture.
			foreach(var device in devices)
			{           
			    if (device.isFrontFacing)
			    {
			    	isUsingFrontCamera = true;
			        webcamTexture = new WebCamTexture(device.name, 1920, 1080, 30);      
			   	}
			}
		}

		//quick fix for the size of the texture, shirk the plane to keep camera ratio
		videoCameraPlaneMeshRenderer.transform.localScale = new Vector3(videoCameraPlaneMeshRenderer.transform.localScale.x, 
			                                                            -1, 
			                                                            videoCameraPlaneMeshRenderer.transform.localScale.z);

		//rotate to face the feed
		videoCameraPlaneMeshRenderer.transform.Rotate(180f,0f,0f); 

		// Front camera gets a 180 degree turn about y to mirror it; the back camera gets a second
		// 180 degree x turn, cancelling the first, with y scale set back to 1.
		if (useFrontCamera) {
			//rotate again for front camera
			videoCameraPlaneMeshRenderer.transform.Rotate(0f,180f,0f); 
		} else {
			//quick fix for the size of the texture, shirk the plane to keep camera ratio
			videoCameraPlaneMeshRenderer.transform.localScale = new Vector3(videoCameraPlaneMeshRenderer.transform.localScale.x, 
				                                                                1, 
				                                                                videoCameraPlaneMeshRenderer.transform.localScale.z);

			//rotate to face the feed
			videoCameraPlaneMeshRenderer.transform.Rotate(180f,0f,0f); 
		}
		
		// Falls back to the first device when no front camera was requested or found; this throws
		// when no device exists.
		if (webcamTexture == null) {
			//use default camera
			webcamTexture = new WebCamTexture(WebCamTexture.devices[0].name, 1920, 1080, 30);   
		}

		//plane of the camera attach the texture of the camera
		videoCameraPlaneMeshRenderer.material.mainTexture = webcamTexture;

		//start track background
		GetComponent<VideoCamera> ().webcamTexture.Play ();

		//turn on camera
		GetComponent<MeshRenderer> ().enabled = true;
	}

	//rotate the cam texture
	public Color32[] rotateTexture(Color32[] tex, int wid, int hi){
		Color32[] newTex = new Color32[wid*hi];
		int x, y;
		
		if (isUsingFrontCamera) {
			for(y=0; y < hi; y++)
				for(x=0; x < wid; x++)
					newTex[(hi-1-y) + (x*(hi))] = tex[(wid-1-x) + y*wid];
		} else {
			for (y = 0; y < hi; y++)
				for (x = 0; x < wid; x++)
					newTex [y + (x * (hi))] = tex [(wid - 1 - x) + y * wid];
		}
		
		return newTex;
	}
}
