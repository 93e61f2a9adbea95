/*
 * Turns the intro's skip input, a button click or the Escape key, into a call to skipVideo on the
 * Intro component of the object named Main Camera. The call comes after a click sound and a 0.2
 * second pause, during which a clicked button is briefly enlarged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IntroUI : MonoBehaviour {

    public Canvas videoCameraCanvas;
    public Button videoCameraSkipButton;
    public AudioSource buttonAudioSource;

    private Intro intro;

    void Awake () {
        // If no active object is named Main Camera, Find returns null and GetComponent throws
        // here. If that object has no Intro, intro stays null and skipVideo throws later.
        intro = GameObject.Find("Main Camera").GetComponent<Intro>();

        videoCameraSkipButton.GetComponentInChildren<Text>().text = "Passer intro";

        UIUtility.hideButton(videoCameraSkipButton);
    }

    void Update () {
        // For standalone build ESCAPE is like BACK
        if(Input.GetKeyDown(KeyCode.Escape)){
            StartCoroutine(waitAndStart("skipVideo"));
        }
    }

    public void videoCameraSkipButtonPressed () {
        StartCoroutine(waitAndStart("skipVideo", videoCameraSkipButton));
    }

    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "skipVideo": intro.skipVideo(); break;

            default: break;

        }

    }

}
