using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Info screen: credits or score event message, with two website buttons and the menu button. All
/// actions go to the Info component on "Main Camera".
/// </summary>
public class InfoUI : MonoBehaviour {

    public Button menuButton;
    public Text infoText;
    public Text linkText;
    public Button webSite1Button;
    public Button webSite2Button;
    public Scrollbar textScrollBar;
    public AudioSource buttonAudioSource;

    private Info info;

    void Awake () {
        info = GameObject.Find("Main Camera").GetComponent<Info>();

        menuButton.GetComponentInChildren<Text>().text = "Menu";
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

    public void webSite1ButtonClicked () {
        StartCoroutine(waitAndStart("openwebsite1", webSite1Button));
    }

    public void webSite2ButtonClicked () {
        StartCoroutine(waitAndStart("openwebsite2", webSite2Button));
    }

    /// <summary>
    /// Sound, a 10% pulse for 0.2 seconds, then the info action. Unknown names are ignored.
    /// </summary>
    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "openMenu": info.openMenu(); break;
            case "openwebsite1": info.openwebsite1(); break;
            case "openwebsite2": info.openwebsite2(); break;

            default: break;

        }

    }

}
