/*
 * Shows one point of interest: it loads the icon from the persistent track folder unless the POI
 * is hidden, and in the admin debug mode it adds the name and a hidden-POI sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class POI : MonoBehaviour {

    public POIData poiData;
    public ParticleSystem particleSystem;

    private Image poiImage;
    private Text poiText;

    private Vector2 touchOrigin = -Vector2.one;


    void Awake () {

        particleSystem = this.GetComponentInChildren<ParticleSystem>();

        poiImage = this.GetComponentInChildren<Image>();
        poiText = this.GetComponentInChildren<Text>();
    }

    // Use this for initialization
    void Start()
    {

        if (!poiData.general.hidden)
        {
            // Path example: icon "tower" gives <persistentDataPath>/Track/POI/icon/tower.png.
            // Hidden POIs keep the prefab's sprite.
            FileUtility.setPictureFromFile<Image>(poiImage, Application.persistentDataPath + "/Track/POI/icon/" + poiData.scene.icon + ".png");
        }
            
        if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN)
        {
            poiText.text = poiData.general.name;
            if (poiData.general.hidden)
            {
                poiImage.sprite = Resources.Load<Sprite>("Track/poiHidden");
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void poiButtonClicked()
    {
    }

}
