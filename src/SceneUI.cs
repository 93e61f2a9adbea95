/*
 * Forwards input from the scene's panels (introduction, dialog, question, explanation, camera, AR
 * camera, puzzle and score) to the Scene component on the Main Camera. Public fields hold the
 * Inspector-assigned canvases, texts, images and buttons for those panels. Here Awake only sets
 * the menu label, and the click handlers read the buttons. Each handler starts waitAndStart with
 * an action string. After a click sound, a short button pulse and a 0.2 second wait, the coroutine
 * maps that string to one Scene method.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SceneUI : MonoBehaviour {

    public Button menuButton;
    public Canvas sceneCanvas;
    public Text sceneName;
    public Canvas introductionCanvas;
    public GameObject introductionPanel;
    public Text introductionName;
    public Text introductionDescription;
    public Canvas dialogCanvas;
    public GameObject dialogPanel;
    public GameObject dialogBubblePanel;
    public Image dialogBubbleImage;
    public Image dialogLeftBubbleImage;
    public Image dialogRightBubbleImage;
    public Image dialogCenterBubbleImage;
    public Text dialogLeftCharacterText;
    public Text dialogRightCharacterText;
    public Text dialogCenterCharacterText;
    public Text dialogLeftCharacterName;
    public Text dialogRightCharacterName;
    public Text dialogCenterCharacterName;
    public Button dialogPreviousButton;
    public Button dialogNextButton;
    public Button dialogOkButton;
    public Scrollbar dialogScrollbar;
    public Canvas questionCanvas;
    public GameObject questionPanel;
    public Text questionText;
    public InputField questionAnswerField;
    public Button questionChoice1;
    public Button questionChoice2;
    public Button questionChoice3;
    public Button questionSkipButton;
    public Canvas explanationCanvas;
    public GameObject explanationPanel;
    public GameObject explanationTitle;
    public AudioSource explanationSound;
    public Button explanationPreviousButton;
    public Button explanationNextButton;
    public Button explanationOkButton;
    public GameObject explanationTextObject;
    public Text explanationText;
    public GameObject explanationImageObject;
    public Image explanationImage;
    public GameObject explanationVideoObject;
    public Scrollbar explanationScrollbar;
    public Canvas videoCameraCanvas;
    public GameObject videoCameraPanel;
    public Image videoCameraOverlayImage;
    public Image videoCameraBottomImage;
    public Button videoCameraOkButton;
    public Canvas arVideoCameraCanvas;
    public GameObject arVideoCameraPanel;
    public Image arVideoCameraBottomImage;
    public Button arVideoCameraOkButton;
    public Canvas puzzleCanvas;
    public GameObject puzzlePanel;
    public Button puzzleSkipButton;
    public Canvas scoreCanvas;
    public GameObject scorePanel;
    public Text scoreText;
    public AudioSource buttonAudioSource;

    private Scene scene;

    void Awake () {
        // The Main Camera must carry a Scene component. Otherwise scene is null and every later
        // dispatch in waitAndStart throws.
        scene = GameObject.Find("Main Camera").GetComponent<Scene>();

        menuButton.GetComponentInChildren<Text>().text = "Menu";
    }

    public void menuButtonClicked () {
        StartCoroutine(waitAndStart("openMenu", menuButton));
    }

    public void explanationNextButtonClicked () {
        StartCoroutine(waitAndStart("nextExplanation", explanationNextButton));
    }

    public void explanationPreviousButtonClicked () {
        StartCoroutine(waitAndStart("previousExplanation", explanationPreviousButton));
    }

    public void explanationOkButtonClicked () {
        StartCoroutine(waitAndStart("okExplanation", explanationOkButton));
    }

    /// <summary>
    /// The AR camera handler pulses arVideoCameraOkButton and the plain camera handler pulses
    /// videoCameraOkButton. Each sends its own action, okARVideoCamera or okVideoCamera.
    /// </summary>
    public void videoARCameraOkButtonClicked () {
        StartCoroutine(waitAndStart("okARVideoCamera", arVideoCameraOkButton));
    }

    public void videoCameraOkButtonClicked () {
        StartCoroutine(waitAndStart("okVideoCamera", videoCameraOkButton));
    }

    public void dialogNextButtonClicked () {
        StartCoroutine(waitAndStart("nextDialog", dialogNextButton));
    }

    public void dialogPreviousButtonClicked () {
        StartCoroutine(waitAndStart("previousDialog", dialogPreviousButton));
    }

    public void dialogOkButtonClicked () {
        StartCoroutine(waitAndStart("okDialog", dialogOkButton));
    }

    /// <summary>
    /// Each of the three choice buttons sends its own string, so choice2 reaches scene.choice2
    /// only, with no shared index argument.
    /// </summary>
    public void choice1Clicked () {
        StartCoroutine(waitAndStart("choice1", questionChoice1));
    }

    public void choice2Clicked () {
        StartCoroutine(waitAndStart("choice2", questionChoice2));
    }

    public void choice3Clicked () {
        StartCoroutine(waitAndStart("choice3", questionChoice3));
    }

    /// <summary>
    /// Finishing the answer field passes no button, so only the sound and the delay apply. The
    /// typed text is not read here, and scene.manualChoice is called with no argument.
    /// </summary>
    public void answerFieldFinished () {
        StartCoroutine(waitAndStart("manualChoice"));
    }

    public void questionSkipClicked () {
        StartCoroutine(waitAndStart("questionSkip", questionSkipButton));
    }

    public void puzzleSkipClicked () {
        StartCoroutine(waitAndStart("puzzleSkip", puzzleSkipButton));
    }

    /// <summary>
    /// Every handler follows this sequence: play the click, scale the button to 1.1 on x and y,
    /// wait 0.2 s of scaled time, set the scale back to 1, then switch on action. With
    /// Time.timeScale at 0 the wait never ends and nothing is dispatched. A second click during the
    /// wait starts a second coroutine, so the Scene method runs twice.
    /// </summary>
    private IEnumerator waitAndStart(string action, Button button = null) {
        buttonAudioSource.Play();
        if(button != null) button.transform.localScale = new Vector3(1.1f, 1.1f, 1.0f);
        yield return new WaitForSeconds(0.2f);
        if(button != null) button.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

        switch (action)
        {

            case "openMenu": scene.openMenu(); break;
            case "nextExplanation": scene.nextExplanation(); break;
            case "previousExplanation": scene.previousExplanation(); break;
            case "okExplanation": scene.okExplanation(); break;
            case "okVideoCamera": scene.okVideoCamera(); break;
            case "okARVideoCamera": scene.okARVideoCamera(); break;
            case "nextDialog": scene.nextDialog(); break;
            case "previousDialog": scene.previousDialog(); break;
            case "okDialog": scene.okDialog(); break;
            case "choice1": scene.choice1(); break;
            case "choice2": scene.choice2(); break;
            case "choice3": scene.choice3(); break;
            case "manualChoice": scene.manualChoice(); break;
            // The string questionSkip maps to scene.skip, while puzzleSkip maps to a method with
            // the matching name, puzzleSkip.
            case "questionSkip": scene.skip(); break;
            case "puzzleSkip": scene.puzzleSkip(); break;

            default: break;

        }

    }

}
