/*
 * Runs the GPS map screen. It places the player and points of interest on a map mesh, uncovers a
 * fog texture around each sampled position, and moves to other scenes when a point is reached.
 * Awake gathers scene objects, builds one POI object per entry of Manager.instance.poiDataArray,
 * then calls preInit. preInit shows a start, end or outside-area message, or resets the saved fog
 * and reloads "scene". Start builds the fog and saves it, then postInit reveals the next visible
 * POI. Each FixedUpdate reads GPS or button movement, moves the map and stamps ellipses into the
 * fog; Player.instance keeps the trace, zoom, score and current POI across scenes.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Map : MonoBehaviour {
	// objects
	private MapUI mapUI;
	/// <summary>
	/// Orthographic camera size. It is restored from Player.instance when nonzero and written back
	/// on every accepted zoom change.
	/// </summary>
	private float cameraZoom;
	private GPSMap gpsMap;
	private float latitude;
	private float longitude;
	/// <summary>
	/// Last coordinates handled by FixedUpdate. Both start at 0, so the first reading away from 0,0
	/// counts as a change and triggers move.
	/// </summary>
	private float oldLatitude;
	private float oldLongitude;

	/// <summary>
	/// Trace samples shared with Player.instance. Each stored sample adds to xList and yList and
	/// increments size, and loadAlphaTexture(true) replays them.
	/// </summary>
	private TraceData traceData;
	private Vector2 tracePosition;
	/// <summary>
	/// Trace position of the last stored sample. It starts at 0,0, so the first sample is stored
	/// once a coordinate differs from 0 by more than traceDistancePixelSave.
	/// </summary>
	private Vector2 lastSampledTracePosition;

	/// <summary>
	/// World-space size of the object named "Map". Its x/y ratio stretches each fog ellipse along
	/// y.
	/// </summary>
	private Vector3 mapSize;
	/// <summary>
	/// Width and height of the alphaMap resource, used as the target size when converting positions
	/// to fog texture coordinates.
	/// </summary>
	private Vector2 alphaMapSize;

	/// <summary>
	/// Hides the inherited Component.transform. Awake fills it from GetComponent, and every map
	/// placement in this class goes through it.
	/// </summary>
	private Transform transform;
	private MeshRenderer meshRenderer;

	/// <summary>
	/// Last normalized position computed by move, reused by FixedUpdate for the trace sample. It
	/// only changes while the player is inside the GPS bounds.
	/// </summary>
	private Vector2 currentNormLatLonPixel;
	/// <summary>
	/// Radius of each uncovered ellipse along x, in fog texture pixels, clamped in Awake.
	/// </summary>
	private float traceAreaRadiusPixel;
	/// <summary>
	/// Minimum change along x or y between stored trace samples. It is half the radius, so
	/// successive ellipses overlap.
	/// </summary>
	private float traceDistancePixelSave;

	/// <summary>
	/// Index-aligned with Manager.instance.poiDataArray: entry i is the POI object built from data
	/// entry i.
	/// </summary>
	private GameObject[] poiArray;
	public GameObject POI;

	private RouteData routeData;
	private TrackData trackData;

	public GameObject message;
	/// <summary>
	/// These flags live on this component only, so they start false on every new Map instance. Once
	/// true, the matching help acts without asking or charging again.
	/// </summary>
	private bool helpCompassEnabled;
	private bool helpRevealMapEnabled;
	private bool helpPhoneEnabled;

	// states
	private bool end;
	/// <summary>
	/// While any of end, start or startOutsideArea is true, FixedUpdate does nothing and postInit
	/// skips the POI reveal.
	/// </summary>
	private bool start;
	/// <summary>
	/// Set only when the first fix lies outside the GPS bounds outside debug mode. This blocks all
	/// movement for the scene.
	/// </summary>
	private bool startOutsideArea;
	/// <summary>
	/// True after the player has left the area, so the leave popup in move appears once per exit
	/// rather than on every step.
	/// </summary>
	private bool outsideArea;
	/// <summary>
	/// False in every debug mode. FixedUpdate then moves by the direction buttons instead of
	/// reading the device location.
	/// </summary>
	private bool useGps = true;
	/// <summary>
	/// Set to -1, 0 or 1 by the player button handlers, then multiplied by the step size in
	/// FixedUpdate.
	/// </summary>
	private int latitudeDirectionMove;
	private int longitudeDirectionMove;

	// animations
	private SpriteRenderer positionDotRenderer;
	/// <summary>
	/// Only shown in admin debug mode.
	/// </summary>
	private SpriteRenderer centerPositionDotRenderer;
	/// <summary>
	/// Pulse cycle for positionDotRenderer: scale grows from 0 to this value while alpha falls from
	/// 1 to 0.
	/// </summary>
	private float positionDotMaxScale = 70.0f;
	private float positionDotScale;
	/// <summary>
	/// Starts at 0 and becomes the per-frame step on the first Update, because the scale starts at
	/// the maximum and is reset at once.
	/// </summary>
	private float positionDotScaleAmount;

	/// <summary>
	/// Order matters here. gpsMap.setup runs before any GPSMap query, mapSize is read before POIs
	/// are placed, and useGps is settled before preInit reads it.
	/// </summary>
	private void Awake(){
		gpsMap = gameObject.GetComponent<GPSMap> ();
		gpsMap.setup();

		mapUI = GameObject.Find("MapUI").GetComponent<MapUI> ();
		mapSize = GameObject.Find ("Map").GetComponent<Renderer> ().bounds.size;

		// The radius is derived, then clamped into the Constants range. If the product were 45
		// with bounds 10 and 40, it would become 40, giving traceDistancePixelSave 20.
		traceAreaRadiusPixel = 30.0f * gpsMap.getMeterPerPixelDisplay();
		traceAreaRadiusPixel = Mathf.Min(Constants.maxTraceAreaRadiusPixel, traceAreaRadiusPixel);
		traceAreaRadiusPixel = Mathf.Max(Constants.minTraceAreaRadiusPixel, traceAreaRadiusPixel);
		traceDistancePixelSave = traceAreaRadiusPixel / 2.0f;

		transform = gameObject.GetComponent <Transform> ();
		meshRenderer = gameObject.GetComponent<MeshRenderer> ();

		positionDotScale = positionDotMaxScale;
		positionDotRenderer = GameObject.Find ("positionDotSprite").GetComponent<SpriteRenderer> ();
		centerPositionDotRenderer = GameObject.Find ("centerPositionDotSprite").GetComponent<SpriteRenderer> ();
		if (Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
			centerPositionDotRenderer.enabled = false;
		}

		traceData = Player.instance.getTraceData ();

		tracePosition = new Vector2 (0, 0);
		lastSampledTracePosition = new Vector2 (0, 0);

		// A stored zoom of 0 means none was saved, so the camera's scene value is kept and becomes
		// cameraZoom.
		if (Player.instance.getZoom() != 0) {
			cameraZoom = Player.instance.getZoom();
		} else {
			cameraZoom = Camera.main.orthographicSize;
		}

		Camera.main.orthographicSize = cameraZoom;
		mapUI.compassCanvas.enabled = false;

		routeData = Manager.instance.routeData;
		trackData = Manager.instance.trackData;

		mapUI.eventCanvas.enabled = false;

		// instantiate all poi
		poiArray = new GameObject[Manager.instance.poiDataArray.Length];
		for(int i=0; i<poiArray.Length; i++) {
			// Each POI is placed using the map mesh size. Being parented to this object, it
			// follows every later move of the map.
			Vector2 normLatLonPixel = gpsMap.latLonToNormPixel (Manager.instance.poiDataArray [i].gps.latitude, Manager.instance.poiDataArray [i].gps.longitude);
			Vector3 poiPosition = gpsMap.normPixelToCoordinateSystemPixel(normLatLonPixel, mapSize.x, mapSize.y, 0);

			GameObject poiGameObject = Instantiate(POI);
			poiGameObject.transform.SetParent (transform);
			poiGameObject.transform.position = poiPosition;
			poiGameObject.GetComponent<POI>().poiData = Manager.instance.poiDataArray[i];
			poiArray [i] = poiGameObject;

			// Outside admin debug, POI icons start hidden; postInit turns on only the next visible
			// one.
			if(Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
				poiArray [i].GetComponent<POI> ().GetComponentInChildren<Image> ().enabled = false;
			}
		}

		Manager.instance.stopMusic ();

		// Both debug modes turn GPS off, so movement then comes from the buttons and
		// resetPosition.
		if (Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG) {
			useGps = false;
		}

		preInit ();
	}

	/// <summary>
	/// Chooses the scene's starting state. The checks run in order, so the outside-area message
	/// wins over end, and end wins over start.
	/// </summary>
	private void preInit(){
		setInfo ();

		end = Manager.instance.isEndOfTrack();
		start = Manager.instance.isStartOfTrack ();

		// When GPS is off, latitude and longitude are still 0 here. The outside check below only
		// raises its flag outside debug, where GPS is on.
		if (useGps) {
			latitude = Input.location.lastData.latitude;
			longitude = Input.location.lastData.longitude;
		}

		// display message
		if (latitude < gpsMap.getMinLatitude () || latitude > gpsMap.getMaxLatitude () ||
		    longitude < gpsMap.getMinLongitude () || longitude > gpsMap.getMaxLongitude ()) {
			if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG) {
				startOutsideArea = true;
			}
		}

		if (startOutsideArea) {
			mapUI.eventCanvas.enabled = true;
			// The target shown is the first POI's position with four decimals. The dialog's OK
			// opens a maps link there through routeToStartConfirmed.
			mapUI.eventText.GetComponent<Text> ().text = string.Format("Rendez-vous à ces coordonnées GPS pour commencer l'aventure:\n\nlatitude: {0:0.0000}\nlongitude: {1:0.0000}",
				Manager.instance.poiDataArray[0].gps.latitude, Manager.instance.poiDataArray[0].gps.longitude);

			GameObject messageGameObject = Instantiate(message);
			messageGameObject.GetComponent<Message>().setMessage("Pour commencer le jeu vous devez vous trouvez dans une zone géographique déterminée. Voulez-vous être guidé jusqu'au point de départ du parcours?", "OK", "Annuler", routeToStartConfirmed);
		} else if (end) {
			mapUI.eventCanvas.enabled = true;
			mapUI.eventText.GetComponent<Text> ().text = "Parcours terminé! Bravo!";

			GameObject messageGameObject = Instantiate(message);
			// Shows the final score. There is no callback, so OK only closes the message.
			messageGameObject.GetComponent<Message>().setMessage(String.Format("Bravo! Vous avez terminé le parcours avec un score de {0} points.\nVous pouvez sauvegarder ce score en ligne depuis le menu principal afin de faire monter le score de la communauté!", Player.instance.getScore()), "OK");
		} else if (start) {
			// At the start of a track the UI is hidden, and the saved fog file is overwritten with
			// a fully hidden texture before "scene" loads.
			mapUI.canvas.enabled = false;
			mapUI.playerControlCanvas.enabled = false;
			mapUI.infoCanvas.enabled = false;
			mapUI.eventCanvas.enabled = false;

			Camera mainCamera = GameObject.Find("Main Camera").GetComponent<Camera>();
			mainCamera.farClipPlane = 0;	// hide 3D background

			Texture2D alphaMap = (Texture2D) Resources.Load<Texture>("Map/alphaMap");
			alphaMapSize = new Vector2 (alphaMap.width, alphaMap.height);

			var fillColor = alphaMap.GetRawTextureData();
			// Every raw byte is set, so the texture is treated as one byte per pixel, the same
			// layout drawElipseInAlphaTexture indexes.
			for(int i=0; i<fillColor.Length; i++){
				fillColor[i] = (byte)Constants.hiddenColor;
			}
			alphaMap.LoadRawTextureData (fillColor);

			var bytes = alphaMap.EncodeToPNG();
			System.IO.File.WriteAllBytes(Application.persistentDataPath + "/alphaMap", bytes);

			SceneManager.LoadScene ("scene");
		}
	}

	/// <summary>
	/// Runs at the end of Start, after the fog texture is in place, so a jump to "scene" here saves
	/// the current fog.
	/// </summary>
	private void postInit(){
		if (!end && !start && !startOutsideArea) {
			// display next poi
			int i = Player.instance.getPoiCurrent ();
			// Walks from the current POI index and lights up only the first non-hidden one; hidden
			// entries in between stay invisible.
			for (; i<poiArray.Length; i++) {
				if (!Manager.instance.poiDataArray [i].general.hidden) {
					poiArray [i].GetComponent<POI> ().GetComponentInChildren<Image> ().enabled = true;
					poiArray [i].GetComponent<POI> ().particleSystem.Play ();
					break;
				}
			}

			// change scene if current poi is linked to another
			if (Manager.instance.isCurrentPOILinkedToAnother (Player.instance.getPoiCurrent ())) {
				// Fog and trace are saved before leaving, so the next visit can restore them.
				saveAlphaTexture (true);
				SceneManager.LoadScene ("scene");
			}
		}
	}

	void Start(){
		resetPosition ();

		// The base texture is first filled with the hidden value and uploaded. Case 0 keeps it
		// that way.
		Texture2D alphaMap = (Texture2D) Resources.Load<Texture>("Map/alphaMap");
		alphaMapSize = new Vector2(alphaMap.width, alphaMap.height);

		var fillColor = alphaMap.GetRawTextureData();
		for(int i=0; i<fillColor.Length; i++){
			fillColor[i] = (byte)Constants.hiddenColor;
		}
		alphaMap.LoadRawTextureData (fillColor);
		alphaMap.Apply(false);

		switch (Player.instance.getLoadTrace ()) {
		// create black alpha texture
		case 0:
			break;
		// load alpha texture from game data
		case 1:
			// Case 1 copies the saved PNG into the resource texture; case 2 replays the stored
			// trace. Any other value leaves the hidden texture.
			alphaMap = loadAlphaTexture (false);
			break;
		// ignore game data and load alpha texture from recent game data
		case 2:
			alphaMap = loadAlphaTexture (true);
			break;
		}

		// Material 1 carries the fog, and material 0 shows the map image as its emission map.
		meshRenderer.materials[1].mainTexture = alphaMap;
		meshRenderer.materials [0].SetTexture ("_EmissionMap", gpsMap.mapImage);
		// A fresh or rebuilt fog is saved at once, so that the next visit finds the file even
		// when this one leaves without saving (debug mode 2).
		if (Player.instance.getLoadTrace () != 1) {
			saveAlphaTexture (false);
		}
		// Later visits load the saved file through case 1.
		Player.instance.setLoadTrace (1);


		// In admin debug, every byte of the alphaMap resource is set to 0, the lowest value
		// drawElipseInAlphaTexture writes. This runs after the save above, so the file keeps the
		// fog built earlier.
		if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
			alphaMap = (Texture2D) Resources.Load<Texture>("Map/alphaMap");
			alphaMapSize = new Vector2(alphaMap.width, alphaMap.height);

			var tempAlphaBuffer = alphaMap.GetRawTextureData();
			for(int i=0; i<tempAlphaBuffer.Length; i++){
				tempAlphaBuffer[i] = 0;
			}
			alphaMap.LoadRawTextureData (tempAlphaBuffer);
			alphaMap.Apply(false);
		}
		postInit();
	}

	void Update(){
		// Pinch zoom: deltaMagnitudeDiff is how much the finger distance shrank, and it is added
		// to the orthographic size. For example, fingers 300 apart last frame and 280 now give
		// +20, so pinching inward zooms out.
		if( Input.touchCount == 2 ){
			var touch1 = Input.GetTouch(0);
			var touch2 = Input.GetTouch(1);

			var previousTouch1 = touch1.position - touch1.deltaPosition;
			var previousTouch2 = touch2.position - touch2.deltaPosition;
			var prevTouchDeltaMag = ( previousTouch1 - previousTouch2 ).magnitude;

			var touchDeltaMag = ( touch1.position - touch2.position ).magnitude;

			var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			var zoomValue =  deltaMagnitudeDiff * 1.0f;

			// The new size must stay strictly between Constants.maxCameraZoom and
			// Constants.minCameraZoom. A step that would cross either bound is dropped whole
			// rather than clamped.
			if(cameraZoom + zoomValue > Constants.maxCameraZoom && cameraZoom + zoomValue < Constants.minCameraZoom) {
				cameraZoom +=  zoomValue;
				Camera.main.orthographicSize = cameraZoom;
				Player.instance.setZoom (cameraZoom);
			}			
		}

		// animation of next poi
		float animationSpeed = 0.9f;
		// The pulse restarts once the scale reaches the maximum. With step 0.9 and maximum 70, a
		// cycle takes 78 frames and ends at 70.2.
		if (positionDotScale >= positionDotMaxScale) {
			positionDotScale = 0.0f;
			positionDotScaleAmount = animationSpeed;
		}
		positionDotScale = positionDotScale + positionDotScaleAmount;

		positionDotRenderer.transform.localScale = new Vector3 (positionDotScale, positionDotScale, 1);
		// Alpha falls linearly with scale; at scale 35 it is 0.5.
		positionDotRenderer.color = new Color (1.0f, 1.0f, 1.0f, 1.0f - (positionDotScale / positionDotMaxScale));
	}

	private void FixedUpdate(){
		if (!end && !start && !startOutsideArea) {
			if (useGps) {
				latitude = Input.location.lastData.latitude;
				longitude = Input.location.lastData.longitude;
			} else {
				// Button movement adds a fixed number of degrees per FixedUpdate, divided by
				// meters per display pixel. If that returned 2, a held button would move 0.000005
				// degrees per step.
				float speed = 0.00001f / gpsMap.getMeterPerPixelDisplay();

				latitude = latitude + (latitudeDirectionMove * speed);
				longitude = longitude + (longitudeDirectionMove * speed);
			}

			// Work happens only when the position changed, so a stationary player draws nothing.
			if (latitude != oldLatitude || longitude != oldLongitude) {
				move (latitude, longitude);

				// A sample is stored and stamped when either axis moved more than
				// traceDistancePixelSave since the last sample. With 20, a move of 25 along x
				// alone qualifies, while 15 on both axes does not.
				tracePosition = gpsMap.normPixelToCoordinateSystemPixel(currentNormLatLonPixel, alphaMapSize.x, alphaMapSize.y, 2);
				if(Mathf.Abs(tracePosition.x - lastSampledTracePosition.x) > traceDistancePixelSave || Mathf.Abs(tracePosition.y - lastSampledTracePosition.y) > traceDistancePixelSave){
					traceData.size++;
					traceData.xList.Add(tracePosition.x);
					traceData.yList.Add(tracePosition.y);
					lastSampledTracePosition = tracePosition;

					changeAlphaMapTexture();
				}
			}
			// Stored after every step, so the change test compares consecutive readings, while
			// sampling distance is measured from lastSampledTracePosition.
			oldLatitude = latitude;
			oldLongitude = longitude;
		}
	}

	/// <summary>
	/// The bounds test is strict, unlike the inclusive test in preInit, so a point exactly on the
	/// border counts as outside here.
	/// </summary>
	private void move(float latitude, float longitude){
		// if inside gps cadre
		if (latitude > gpsMap.getMinLatitude () && latitude < gpsMap.getMaxLatitude () &&
	        longitude > gpsMap.getMinLongitude () && longitude < gpsMap.getMaxLongitude ()) {
			// display information
			outsideArea = false;
			currentNormLatLonPixel = gpsMap.latLonToNormPixel (latitude, longitude);
			transform.position = gpsMap.normPixelToCoordinateSystemPixel (currentNormLatLonPixel, mapSize.x, mapSize.y, 1);
			mapUI.gpsText.text = latitude + " " + longitude;

			for (int i = Player.instance.getPoiCurrent (); i<poiArray.Length; i++) {
				// distance
				Vector3 poiPosition = poiArray [i].transform.position;
				// Distance is the length of the POI's world position from the world origin, scaled
				// by the factor below.
				float distance = Mathf.Sqrt (Mathf.Pow (Mathf.Abs (poiPosition.x), 2) + Mathf.Pow (Mathf.Abs(poiArray [i].transform.position.y), 2));
				distance = distance / 10.0f;		// 1 pixel = 10m
				// Every POI from the current index on is tested, including hidden ones, so
				// reaching a hidden POI also starts its scene. In admin debug, proximity never
				// starts a scene.
				if (distance < Manager.instance.poiDataArray [i].gps.sensibilityProximity) {
					if(Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
						startPoiScene (i);
					}
				}
				// only show information about next poi
				if (!Manager.instance.poiDataArray [i].general.hidden) {
					// "#.#" prints 12.34 as 12.3 and 0.4 as .4.
					mapUI.gpsDistance.text = distance.ToString ("#.#");

					// directions
					// 180 gives the right orientation
					float compassHeading = Input.compass.magneticHeading;
					if (compassHeading < 0)
						compassHeading += 360;
					compassHeading += 180;
					if (compassHeading > 360)
						compassHeading -= 360;
					mapUI.compassGameObject.transform.rotation = Quaternion.Euler (0, 0, compassHeading);

					// return bearing from player to destination
					float destinationLatitude = Manager.instance.poiDataArray[i].gps.latitude;
					float destinationLongitude = Manager.instance.poiDataArray[i].gps.longitude;
					// Longitude difference is scaled by cos(latitude) because a degree of
					// longitude shortens away from the equator. Atan2 then gives the angle
					// counterclockwise from east, so a POI due north gives 90.
					float y = destinationLatitude - latitude;
					float x = Mathf.Cos(Mathf.Deg2Rad * latitude) * (destinationLongitude - longitude);
					float angleTo = Mathf.Atan2(y, x) * Mathf.Rad2Deg;

					// adjust the final bearing by taking into account where the player is standing
					// rotate gameobject corresponding to the final bearing
					float destinationBearing = compassHeading + angleTo;
					if (destinationBearing > 360)
						destinationBearing -= 360;
					mapUI.directionNorthGameObject.transform.rotation = Quaternion.Euler (0, 0, destinationBearing);

					// point arrow to destination
					mapUI.gpsArrow.transform.eulerAngles = new Vector3(0,0,-Mathf.Atan2(poiArray[i].transform.position.x, poiArray[i].transform.position.y)*Mathf.Rad2Deg);

					// Stops after the first visible POI, so the distance and direction UI describe
					// exactly one target.
					break;
				}
			}
		} else {
			mapUI.gpsText.text = "outside area";

			// only display popup first time
			if (!outsideArea) {
				// Shown on the step that crosses out of the area; outsideArea stays true until a
				// reading is back inside.
				GameObject messageGameObject = Instantiate(message);
				messageGameObject.GetComponent<Message>().setMessage("Vous êtes en train de quitter la zone de jeu. Voulez-vous être guidé jusqu'au point de départ du parcours?", "OK", "Annuler", routeToStartConfirmed);
			}
			outsideArea = true;
		}
	}

	/// <summary>
	/// Marks POI i as current, saves fog and trace, then loads "scene".
	/// </summary>
	public void startPoiScene(int i){
		Player.instance.setPoiCurrent (i);
		saveAlphaTexture (true);
		SceneManager.LoadScene ("scene");
	}

	public void routeToStartConfirmed(object sender, MessageHandlerArgs e) {
		if (e.ok) {
			// InvariantCulture keeps a dot as the decimal separator whatever the device locale, so
			// the coordinates in the query are not written with commas.
			string url = "http://maps.google.co.in/maps?q=@" + Manager.instance.poiDataArray[0].gps.latitude.ToString(CultureInfo.InvariantCulture) + ","+Manager.instance.poiDataArray[0].gps.longitude.ToString(CultureInfo.InvariantCulture);
			Application.OpenURL(url);
		}
	}


	/// <summary>
	/// Stamps one trace-sized ellipse at tracePosition into the material's fog texture and uploads
	/// it.
	/// </summary>
	private void changeAlphaMapTexture (){
		Texture2D alphaMap = (Texture2D) meshRenderer.materials [1].mainTexture;
		float mapRatio = mapSize.x / mapSize.y;

		byte[] fillPixels = alphaMap.GetRawTextureData ();
		drawElipseInAlphaTexture (fillPixels, alphaMap.width, mapRatio, traceAreaRadiusPixel, tracePosition);
		alphaMap.LoadRawTextureData (fillPixels);

		alphaMap.Apply(false);
	}

	private void drawRouteToNextPOIAlphaMapTexture(int currentPOIIndex, int nextPOIIndex){
		float currentLatitude = Manager.instance.poiDataArray [currentPOIIndex].gps.latitude;
		float currentLongitude = Manager.instance.poiDataArray [currentPOIIndex].gps.longitude;
		float destinationLatitude = Manager.instance.poiDataArray [nextPOIIndex].gps.latitude;
		float destinationLongitude = Manager.instance.poiDataArray [nextPOIIndex].gps.longitude;
		Texture2D alphaMap = (Texture2D) meshRenderer.materials [1].mainTexture;
		// Route ellipses use the trace radius scaled by Constants.routeRadiusFactorCompareToTrace.
		float elipseRadius = traceAreaRadiusPixel * Constants.routeRadiusFactorCompareToTrace;

		// Points are matched by exact float equality with POI coordinates. Stamping begins at the
		// first point equal to the start POI and ends after the one equal to the destination. If
		// the start never matches, nothing is drawn; if the destination never matches, stamping
		// runs to the end of the list.
		bool start = false;
		foreach(GPSPoint p in routeData.gpsPointList){
			// check for position in list
			if (p.latitude == currentLatitude && p.longitude == currentLongitude) {
				start = true;
			}

			// draw all points from current position to destination position
			if (start) {
				Vector2 tracePosition = gpsMap.normPixelToCoordinateSystemPixel (gpsMap.latLonToNormPixel (p.latitude, p.longitude),
					alphaMapSize.x, alphaMapSize.y, 2);

				float mapRatio = mapSize.x / mapSize.y;
				byte[] fillPixels = alphaMap.GetRawTextureData ();
				drawElipseInAlphaTexture (fillPixels, alphaMap.width, mapRatio, elipseRadius, tracePosition);
				alphaMap.LoadRawTextureData (fillPixels);

				// check for destination position in list
				if (p.latitude == destinationLatitude && p.longitude == destinationLongitude) {
					start = false;
					break;
				}
			}
		}

		// Uploads once after all stamps, since each stamp only changes the CPU-side bytes.
		alphaMap.Apply(false);
	}

	private Texture2D loadAlphaTexture(bool loadFromTrace){
		if (!loadFromTrace) {
			Texture2D resourceAlphaMap = (Texture2D) Resources.Load<Texture>("Map/alphaMap");
			// Reads the PNG written by saveAlphaTexture.
			Texture2D executionAlphaMap = FileUtility.getTexture (Application.persistentDataPath + "/alphaMap");

			// Every pixel is copied from the saved PNG into the resource texture, then applied so
			// the screen shows the saved fog at once.
			for (int x = 0; x <= resourceAlphaMap.width; x++) {
				for (int y = 0; y <= resourceAlphaMap.height; y++) {
					resourceAlphaMap.SetPixel (x, y, executionAlphaMap.GetPixel (x, y));
				}
			}
			resourceAlphaMap.Apply(false);

			return resourceAlphaMap;
		} else {
			// Rebuild from the trace: each stored sample is stamped again with this visit's
			// traceAreaRadiusPixel.
			Texture2D resourceAlphaMap = (Texture2D) Resources.Load<Texture>("Map/alphaMap");
			for (int i = 0; i < traceData.size; i++) {
				Vector2 tracePosition = new Vector2 (traceData.xList [i], traceData.yList [i]);

				float mapRatio = mapSize.x / mapSize.y;
				byte[] fillPixels = resourceAlphaMap.GetRawTextureData ();
				drawElipseInAlphaTexture (fillPixels, resourceAlphaMap.width, mapRatio, traceAreaRadiusPixel, tracePosition);
				resourceAlphaMap.LoadRawTextureData (fillPixels);
			}
			resourceAlphaMap.Apply(false);
			return resourceAlphaMap;
		}
	}

	/// <summary>
	/// Writes the material's fog texture as PNG to the path loadAlphaTexture(false) reads. With
	/// saveTrace, the trace object is also handed to Player.instance.
	/// </summary>
	private void saveAlphaTexture(bool saveTrace){
		Texture2D alphaMapTexture = (Texture2D) meshRenderer.materials [1].mainTexture;
		var bytes = alphaMapTexture.EncodeToPNG();
		System.IO.File.WriteAllBytes(Application.persistentDataPath + "/alphaMap", bytes);

		if (saveTrace) {
			Player.instance.setTraceData (traceData);
		}
	}

	/// <summary>
	/// Lowers bytes inside an ellipse with x radius elipseRadius and y radius
	/// elipseRadius*mapRatio, giving 0 at the center and 255 at the rim.
	/// </summary>
	private void drawElipseInAlphaTexture (byte[] pixelBuffer, int width, float mapRatio, float elipseRadius, Vector2 elipseCenter){
		// The cast applies before the multiplication, so a radius of 10.7 gives 20. The loops then
		// scan offsets from -40 to 40 on each axis, and the ellipse test rejects the rest.
		int pixelSamplingX = (int) elipseRadius * 2;
		int pixelSamplingY = (int) elipseRadius * 2;

		for (int x = -2*pixelSamplingX; x <= 2*pixelSamplingX; x++) {
			for (int y = -2*pixelSamplingY; y <= 2*pixelSamplingY; y++) {
				if ( Mathf.Pow(Mathf.Abs(elipseCenter.x - (elipseCenter.x + x)) / elipseRadius, 2) +
				     Mathf.Pow(Mathf.Abs(elipseCenter.y - (elipseCenter.y + y)) / (elipseRadius * mapRatio), 2) <= 1) {
					// The index is row-major, with one byte per pixel taken from the width.
					int column = (int) elipseCenter.x + x;
					int pixelIndex = (int) (width * ((int) elipseCenter.y + y) + column);
					// Pixels past the left or right edge, or outside the buffer, are skipped, so
					// stamps near an edge are clipped rather than wrapped or thrown.
					if (column >= 0 && column < width && pixelIndex < pixelBuffer.Length && pixelIndex >= 0) {
						// Row and column are derived again below for the shading value.
						int previousAlphaValue = pixelBuffer [pixelIndex];

						float xRadius = Mathf.Pow (x / elipseRadius, 2);
						float yRadius = Mathf.Pow (y / ( elipseRadius * mapRatio ), 2);
						float circleRadius = Mathf.Sqrt (xRadius + yRadius);
						float falloffPoint = 1.0f;
						// The value is the normalized elliptic distance times 255. With radius 10
						// and mapRatio 1.5, offset (5,0) gives 0.5 and 127, and offset (0,15)
						// gives 1 and 255.
						int alphaValue = (int)(Mathf.Pow(circleRadius, falloffPoint) * 255);

						// A byte only ever decreases, so overlapping stamps keep the most
						// uncovered value and drawing an area again never hides it.
						if (alphaValue < previousAlphaValue) {
							pixelBuffer [pixelIndex] = (byte)alphaValue;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the info panel text and progress bar, and closes the panel.
	/// </summary>
	private void setInfo(){
		mapUI.infoCanvas.enabled = false;
		int total = Manager.instance.poiDataArray.Length;
		int current = Player.instance.getPoiCurrent ();

		mapUI.infoProgression.text = String.Format ("Progression:\n{0}/{1}", current.ToString(), total.ToString());

		// The next POI name is the first non-hidden one from the current index. If none remains,
		// the text keeps its previous value.
		for (int i = Player.instance.getPoiCurrent (); i < Manager.instance.poiDataArray.Length; i++) {
			if (!Manager.instance.poiDataArray [i].general.hidden) {
				mapUI.infoNextPoi.text = String.Format("Prochain poste:\n{0}", Manager.instance.poiDataArray[i].general.name);
				break;
			}
		}

		mapUI.infoScore.text = String.Format ("Score: {0}", Player.instance.getScore());
		// GetComponentsInChildren includes the object itself at index 0, so index 1 is the first
		// child found. GetComponentInChildren below returns the object's own RectTransform.
		RectTransform rect = mapUI.infoProgressionImage.GetComponentsInChildren<RectTransform> () [1];
		// For current 3 of 10, the fill is scaled to 0.3 on x and moved to -parentWidth/2 +
		// 0.3*fillWidth/2.
		float paddingPercentage = ((float)current / (float)total);
		float paddingDirection = -mapUI.infoProgressionImage.GetComponentInChildren<RectTransform>().rect.width / 2 + paddingPercentage * (rect.rect.width / 2.0f);
		rect.localScale = new Vector3(paddingPercentage, 1.0f, 1.0f);
		rect.localPosition = new Vector3 (paddingDirection, 0.0f, 0.0f);
	}

	/// <summary>
	/// In any debug mode the position is centered in the GPS bounds; latitude bounds 46.0 and 46.2
	/// give 46.1. Outside debug, the current coordinates are kept.
	/// </summary>
	private void resetPosition(){
		if (Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG) {
			latitude = gpsMap.getMinLatitude () + ((gpsMap.getMaxLatitude () - gpsMap.getMinLatitude ()) / 2);
			longitude = gpsMap.getMinLongitude () + ((gpsMap.getMaxLongitude () - gpsMap.getMinLongitude ()) / 2);
		}

		transform.position = gpsMap.normPixelToCoordinateSystemPixel (gpsMap.latLonToNormPixel (latitude, longitude), mapSize.x, mapSize.y, 1);
	}

	/// <summary>
	/// Buttons zoom by 200 with the same strict bounds as the pinch. A step that would cross a
	/// bound is ignored.
	/// </summary>
	public void zoomIn(){
		if (cameraZoom - 200 > Constants.maxCameraZoom) {
			cameraZoom -= 200;
			Camera.main.orthographicSize = cameraZoom;
			Player.instance.setZoom (cameraZoom);
		}
	}

	public void zoomOut(){
		if (cameraZoom + 200 < Constants.minCameraZoom) {
			cameraZoom += 200;
			Camera.main.orthographicSize = cameraZoom;
			Player.instance.setZoom (cameraZoom);
		}
	}

	/// <summary>
	/// In admin debug the fog is not saved before leaving.
	/// </summary>
	public void openMenu(){
		if (Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
			saveAlphaTexture (true);
		}
		SceneManager.LoadScene ("menu");
		Destroy (gameObject);
	}

	public void openInfo(){
		// As in openMenu, debug mode 2's fully revealed texture is not saved over the real fog file.
		if (Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
			saveAlphaTexture (true);
		}
		mapUI.infoCanvas.enabled = true;
	}

	public void closeInfo(){
		mapUI.infoCanvas.enabled = false;
	}

	/// <summary>
	/// Once the compass is paid for, the button toggles it. Before that, a closed compass opens a
	/// confirmation dialog instead.
	/// </summary>
	public void showCompass(){
		// close compass
		if (mapUI.compassCanvas.enabled) {
			mapUI.compassCanvas.enabled = false;
		}
		// open compass if already enabled 
		else if (helpCompassEnabled) {
			mapUI.compassCanvas.enabled = !mapUI.compassCanvas.enabled;
		}
		// open dialog
		else {
			GameObject messageGameObject = Instantiate(message);
			messageGameObject.GetComponent<Message>().setMessage(String.Format("Voulez-vous vraiment afficher temporairement la boussole pour vous guider au prochain point?\nVous allez perdre {0} points.", trackData.help.compassScorePenalty), "OK", "Annuler", compassConfirmed);
		}
	}

	/// <summary>
	/// Adds the configured compassScorePenalty to the score, refreshes the info panel and opens the
	/// compass.
	/// </summary>
	public void compassConfirmed(object sender, MessageHandlerArgs e) {
		if (e.ok) {
			helpCompassEnabled = true;
			Player.instance.setScore (Player.instance.getScore () + trackData.help.compassScorePenalty);
			setInfo ();

			mapUI.compassCanvas.enabled = !mapUI.compassCanvas.enabled;
		}
	}

	/// <summary>
	/// Offered only once per Map instance; after it is confirmed, the button does nothing.
	/// </summary>
	public void revealMap(){
		if (!helpRevealMapEnabled) {
			GameObject messageGameObject = Instantiate(message);
			messageGameObject.GetComponent<Message>().setMessage(String.Format("Voulez-vous vraiment révéler temporairement le trajet jusqu'au prochain point?\nVous allez perdre {0} points.", trackData.help.revealMapScorePenalty), "OK", "Annuler", revealMapConfirmed);		
		}
	}

	public void revealMapConfirmed(object sender, MessageHandlerArgs e) {
		if (e.ok) {
			helpRevealMapEnabled = true;
			Player.instance.setScore (Player.instance.getScore() + trackData.help.revealMapScorePenalty);
			setInfo ();

			// The route is drawn from the last visited POI's point (index clamped at 0) to the
			// next visible POI.
			int currentIndex = Math.Max(Player.instance.getPoiCurrent () - 1, 0);
			// The route starts at the POI before the current one; current 0 gives 0, and current 4
			// gives 3.
			for (int i=Player.instance.getPoiCurrent (); i<poiArray.Length;i++) {
				if (!Manager.instance.poiDataArray [i].general.hidden) {
					drawRouteToNextPOIAlphaMapTexture (currentIndex, i);
					break;
				}
			}
		}
	}

	public void callPhone(){
		// call phone 
		if (helpPhoneEnabled) {
			// Once unlocked, the phone help dials directly with no dialog or further charge.
			Application.OpenURL("tel://" + trackData.help.phoneNumber);
		} 
		// open dialog to unlock 
		else {
			GameObject messageGameObject = Instantiate(message);
			messageGameObject.GetComponent<Message>().setMessage(String.Format("Voulez-vous vraiment téléphoner pour avoir de l'aide afin de trouver le prochain point?\nVous allez perdre {0} points.", trackData.help.phoneScorePenalty), "OK", "Annuler", callPhoneConfirmed);		
		}
	}

	public void callPhoneConfirmed(object sender, MessageHandlerArgs e) {
		if (e.ok) {
			helpPhoneEnabled = true;
			Player.instance.setScore (Player.instance.getScore() + trackData.help.phoneScorePenalty);
			setInfo ();

			Application.OpenURL("tel://" + trackData.help.phoneNumber);
		}
	}

	/// <summary>
	/// Toggling GPS calls resetPosition, which recenters in debug mode and otherwise places the map
	/// at the current coordinates.
	/// </summary>
	public void playerSwitchGpsMode(){
		useGps = !useGps;
		if (useGps) {
			mapUI.playerControlGpsButton.GetComponentInChildren<Text> ().text = "GPS on";
		} else {
			mapUI.playerControlGpsButton.GetComponentInChildren<Text> ().text = "GPS off";
		}

		resetPosition ();
	}

	/// <summary>
	/// Each release sets its axis to 0, even if the opposite button is still held.
	/// </summary>
	public void playerUpPressed(){
		latitudeDirectionMove = 1;
	}
	public void playerUpReleased(){
		latitudeDirectionMove = 0;
	}
	public void playerDownPressed(){
		latitudeDirectionMove = -1;
	}
	public void playerDownReleased(){
		latitudeDirectionMove = 0;
	}
	public void playerLeftPressed(){
		longitudeDirectionMove = -1;
	}
	public void playerLeftReleased(){
		longitudeDirectionMove = 0;
	}
	public void playerRightPressed(){
		longitudeDirectionMove = 1;
	}
	public void playerRightReleased(){
		longitudeDirectionMove = 0;
	}
}
