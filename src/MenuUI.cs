/*
 * Drives the main menu screen by forwarding button clicks to the Menu component on the Main
 * Camera. Awake sets the French labels of five buttons, hides the users' score progression button
 * and images, and disables the POI control and debug password canvases. Start then calls
 * enableDebug(false) when the game is already running in a debug mode. Each click goes through
 * waitAndStart, which plays a sound, pulses the button, waits 0.2 seconds and calls the Menu
 * method picked by its action string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuUI : MonoBehaviour {

    public GameObject menuPanel;
    public Button newGameButton;
    public Button continueButton;
    public Button profileButton;
    public Button saveButton;
    public Button trackButton;
    public Button introButton;
    public Button infoButton;
    public Image usersScoreProgressionImage;
    public Button usersScoreProgressionButton;
    public Canvas debugPasswordCanvas;
    public Button debugPasswordButton;
    public InputField debugPasswordInputField;
    public Canvas poiControlCanvas;
    public InputField poiInputField;
    public Button switchDebugModeButton;
    public Text fpsText;
    public AudioSource buttonAudioSource;

    private Menu menu;

    void Awake () {
        menu = GameObject.Find("Main Camera").GetComponent<Menu>();

        newGameButton.GetComponentInChildren<Text>().text = "Nouvelle partie";
        continueButton.GetComponentInChildren<Text>().text = "Continuer la partie";
        profileButton.GetComponentInChildren<Text>().text = "Profil";
        saveButton.GetComponentInChildren<Text>().text = "Sauver la progression en ligne";
        trackButton.GetComponentInChildren<Text>().text = "Parcours";

        UIUtility.hideButton(usersScoreProgressionButton);
        UIUtility.hideImage(usersScoreProgressionImage);
        // Reaches through the image's first child. GetChild(0) throws if the image has no
        // children, and GetComponentInChildren returns that child's own Image before any deeper
        // one.
        UIUtility.hideImage(usersScoreProgressionImage.transform.GetChild(0).GetComponentInChildren<Image>());

        poiControlCanvas.enabled = false;
        debugPasswordCanvas.enabled = false;
    }

    void Start() {
       // Placed in Start rather than Awake so that every Awake, including the one here that sets
       // menu, has already run. Debug mode at launch calls enableDebug with false, while the
       // switch button passes true.
       if(Manager.instance.debugMode != Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG) menu.enableDebug(false);
    }

    public void newGameButtonClicked () {
        StartCoroutine(waitAndStart("newGame", newGameButton));
    }

    public void continueButtonClicked () {
        StartCoroutine(waitAndStart("continueGame", continueButton));
    }

    public void profileButtonClicked () {
        StartCoroutine(waitAndStart("openProfile", profileButton));
    }

    public void trackButtonClicked () {
        StartCoroutine(waitAndStart("openTrack", trackButton));
    }

    public void saveButtonClicked () {
        StartCoroutine(waitAndStart("save", saveButton));
    }

	public void showIntroButtonClicked () {
        StartCoroutine(waitAndStart("showIntro", introButton));
    }

	public void infoButtonClicked () {
        StartCoroutine(waitAndStart("info", infoButton));
    }

	public void usersScoreProgressionButtonClicked () {
        StartCoroutine(waitAndStart("usersScore", usersScoreProgressionButton));
    }

	public void switchDebugModeButtonClicked () {
        // No button is passed for the debug switch or the password check, so only the sound and
        // the 0.2 s delay apply, without the scale pulse.
        StartCoroutine(waitAndStart("debug"));
    }

	public void debugPasswordButtonClicked () {
        StartCoroutine(waitAndStart("debugPassword"));
    }

    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "newGame": menu.newGame(); break;
            case "continueGame": menu.continueGame(); break;
            case "openProfile": menu.openProfile(); break;
            case "openTrack": menu.openTrack(); break;
            case "save": menu.save(); break;
            case "showIntro": menu.showIntro(); break;
            // The action string info maps to menu.openInfo, not to a method named info.
            case "info": menu.openInfo(); break;
            case "usersScore": menu.usersScoreProgressionInfo(); break;
            case "debugPassword": menu.checkDebugPassword(); break;
            case "debug": menu.enableDebug(true); break;

            default: break;

        }

    }

}
