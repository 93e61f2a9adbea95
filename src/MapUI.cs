/*
 * Routes map-screen input to the Map component on the object named Map. Menu, info, compass,
 * reveal and phone buttons go through waitAndStart, which plays a click, pulses the button and,
 * after 0.2 seconds, calls the Map method picked by an action string. Zoom, GPS mode, direction
 * and POI controls call Map at once. Awake sets the French labels and shows the player-control
 * canvas only in a debug mode, keeping the POI button visible only for DEBUG_ADMIN.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MapUI : MonoBehaviour {

    public Canvas canvas;
    public Button menuButton;
    public Button infoButton;
    public Button zoomInButton;
    public Button zoomOutButton;
    public Text gpsText;
    public Text gpsDistance;
    public Image gpsArrow;
    public Text helpText;
    public Canvas infoCanvas;
    public Text infoProgression;
    public Text infoNextPoi;
    public Text infoScore;
    public Button backButton;
    public Image infoProgressionImage;
    public Button compassButton;
    public Button revealButton;
    public Button phoneButton;
    public Canvas eventCanvas;
    public Button endMenuButton;
    public Text eventText;
    public Canvas compassCanvas;
    public GameObject compassGameObject;
    public GameObject directionNorthGameObject;
    public Canvas playerControlCanvas;
    public Button playerControlGpsButton;
    public Button playerControlPoiButton;
    public AudioSource buttonAudioSource;

    private Map map;

    void Awake () {
        map = GameObject.Find("Map").GetComponent<Map>();

        menuButton.GetComponentInChildren<Text>().text = "Menu";
        endMenuButton.GetComponentInChildren<Text>().text = "Menu";
        backButton.GetComponentInChildren<Text>().text = "Retour";
        infoButton.GetComponentInChildren<Text>().text = "Info";
        helpText.text = "Aides:";

        // Disabled first so that NOT_IN_DEBUG leaves it off. Any other mode enables it again, and
        // every mode except DEBUG_ADMIN then passes the POI button to UIUtility.hideButton.
        // Manager.instance must already exist when this Awake runs.
        playerControlCanvas.enabled = false;
        if(Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG){
            playerControlCanvas.enabled = true;
            if(Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN)
                UIUtility.hideButton(playerControlPoiButton);
        }
    }

    void Update () {
        // For standalone build ESCAPE is like BACK
        if(Input.GetKeyDown(KeyCode.Escape) && infoCanvas.enabled){
            infoCanvas.enabled = false;
        }

    }

    public void menuButtonClicked () {
        StartCoroutine(waitAndStart("openMenu", menuButton));
    }

    public void endMenuButtonClicked () {
        StartCoroutine(waitAndStart("openMenu", endMenuButton));
    }

    public void infoButtonClicked () {
        StartCoroutine(waitAndStart("openInfo", infoButton));
    }

    public void backButtonClicked () {
        StartCoroutine(waitAndStart("closeInfo", backButton));
    }

	public void compassButtonClicked () {
        StartCoroutine(waitAndStart("showCompass", compassButton));
    }

	public void revealButtonClicked () {
        StartCoroutine(waitAndStart("revealMap", revealButton));
    }

	public void phoneButtonClicked () {
        StartCoroutine(waitAndStart("callPhone", phoneButton));
    }

    /// <summary>
    /// Zoom and player-control handlers bypass waitAndStart, so there is no sound, pulse or delay.
    /// Each Pressed call and its matching Released call therefore reach the map in the order they
    /// arrive.
    /// </summary>
    public void zoomInButtonClicked () {
        map.zoomIn();
    }

    public void zoomOutButtonClicked () {
        map.zoomOut();
    }

    public void playerControlGpsButtonPressed () {
        map.playerSwitchGpsMode();
    }

    public void playerControlUpButtonPressed () {
        map.playerUpPressed();
    }

    public void playerControlUpButtonReleased () {
        map.playerUpReleased();
    }

    public void playerControlDownButtonPressed () {
        map.playerDownPressed();
    }

    public void playerControlDownButtonReleased () {
        map.playerDownReleased();
    }

    public void playerControlLeftButtonPressed () {
        map.playerLeftPressed();
    }

    public void playerControlLeftButtonReleased () {
        map.playerLeftReleased();
    }

    public void playerControlRightButtonPressed () {
        map.playerRightPressed();
    }

    public void playerControlRightButtonReleased () {
        map.playerRightReleased();
    }

    public void playerControlPoiButtonClicked () {
        // The current POI is read from Player.instance at the moment of the click, not cached.
        map.startPoiScene(Player.instance.getPoiCurrent());
    }

    /// <summary>
    /// Plays the click, scales a given button to 1.1 on x and y, waits 0.2 s of scaled time,
    /// restores scale 1, then calls the Map method that matches action. An unknown string reaches
    /// default and does nothing. Each click starts its own coroutine, so two clicks 0.1 s apart
    /// dispatch the action twice, the second one 0.1 s after the first.
    /// </summary>
    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "openMenu": map.openMenu(); break;
            case "openInfo": map.openInfo(); break;
            case "closeInfo": map.closeInfo(); break;
            case "showCompass": map.showCompass(); break;
            case "revealMap": map.revealMap(); break;
            case "callPhone": map.callPhone(); break;
            default: break;

        }

    }

}
