/*
 * Forwards the track screen's menu and online-progress download actions to the Track component on
 * the Main Camera. Each action follows a click sound, a brief button pulse and a 0.2 second wait.
 * Escape opens the menu the same way, without the pulse.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TrackUI : MonoBehaviour {

    public Canvas downloadTrackCanvas;
    public Button menuButton;
    public Button downloadTrackProgressButton;
    public Text trackSelectedText;
    public GameObject trackSelectionScrollView;
    public GameObject trackSelectionContent;
    public AudioSource buttonAudioSource;

    private Track track;

    void Awake () {
        track = GameObject.Find("Main Camera").GetComponent<Track>();

        menuButton.GetComponentInChildren<Text>().text = "Menu";
        downloadTrackProgressButton.GetComponentInChildren<Text>().text = "Reprendre la sauvegarde en ligne";

        // Disabling the Canvas component leaves its GameObject active. GetComponentInChildren on
        // the next line therefore still finds the first active Text under it, checking the canvas
        // object itself first.
        downloadTrackCanvas.enabled = false;
        downloadTrackCanvas.GetComponentInChildren<Text>().text = "Parcours en cours de téléchargement...\nMerci pour votre patience.";
    }

    void Update () {
        // For standalone build ESCAPE is like BACK
        if(Input.GetKeyDown(KeyCode.Escape)){
            StartCoroutine(waitAndStart("openMenu"));
        }
    }

    public void menuButtonClicked () {
        StartCoroutine(waitAndStart("openMenu", menuButton));
    }

    public void downloadTrackProgressButtonClicked () {
        StartCoroutine(waitAndStart("downloadTrackProgress", downloadTrackProgressButton));
    }

    /// <summary>
    /// An action string other than openMenu or downloadTrackProgress falls to default and does
    /// nothing.
    /// </summary>
    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "openMenu": track.openMenu(); break;
            case "downloadTrackProgress": track.downloadTrackProgress(); break;

            default: break;

        }

    }

}
