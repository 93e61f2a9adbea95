/*
 * Runs one point-of-interest scene. Awake picks the POI record at the player's current index and
 * caches the scene objects, Start fills in the POI's texts, background and sound, and the rest
 * alternates between character dialog and one interaction. FixedUpdate polls the UI Animator and
 * opens the next dialog when a ready or finished state appears. The dialog buttons step through
 * lines and call changeSceneState, which advances dialogType and calls buildInteraction. The
 * answer and puzzle checks set dialogType, update the score and move the Animator to a finished
 * state, and once dialogType is "finished", finished() advances the player's POI and loads the
 * next scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Analytics;
using UnityEngine.Video;

/// <summary>
/// puzzle and message are prefabs that are only ever cloned with Instantiate, so the assigned
/// originals stay untouched. movieVideoPlane is public, yet Awake overwrites it with the object
/// named MovieVideoPlane.
/// </summary>
public class Scene : MonoBehaviour {
    public GameObject movieVideoPlane;
    VideoPlayer movieVideoPlayer;
    AudioSource movieAudioSource;
    public GameObject puzzle;
    GameObject puzzleClone;
    ParticleSystem scoreQuestionCorrectEffect;
    ParticleSystem scoreQuestionFailureEffect;
    /// <summary>
    /// Set once the SceneReady state has opened the "before" dialog, and never cleared afterwards,
    /// so when a retry returns to SceneReady no dialog opens there.
    /// </summary>
    bool introductionDone;
    /// <summary>
    /// Limits each finished Animator state to a single displayDialog(1). changeSceneState clears it
    /// before a retry so that the retry's finished state can open its dialog too.
    /// </summary>
    bool interactionDone;
    /// <summary>
    /// skipDialog and currentlyDialog are shared between animateDialogText and the dialog buttons.
    /// While currentlyDialog is true, a button press only sets skipDialog, and the coroutine then
    /// appends the remaining letters without yielding.
    /// </summary>
    bool skipDialog;
    bool currentlyDialog;
    SceneUI sceneUI;
    Animator sceneUIAnimator;
    POIData poiData;
    SpriteRenderer backgroundSpriteRenderer;
    AudioSource backgroundAudioSource;
    SpriteRenderer characterBackgroundRenderer;
    SpriteRenderer leftCharacterRenderer;
    SpriteRenderer rightCharacterRenderer;
    SpriteRenderer centerCharacterRenderer;
    ParticleSystem leftCharacterParticleSystem;
    ParticleSystem rightCharacterParticleSystem;
    ParticleSystem centerCharacterParticleSystem;
    AudioSource characterDialogAudioSource;
    GameObject videoCameraPlane;
    GameObject greenVideoPlane;
    /// <summary>
    /// The bubble scale and the character rotation are per-frame oscillators driven by Update; each
    /// Amount field holds the current step and its sign.
    /// </summary>
    float dialogBubbleScaleAmount;
    float dialogBubbleScale = 1f;
    float characterRotationAmount;
    float characterRotation = 0.2f;
    int dialogLine = -1;
    /// <summary>
    /// Starts at -1 so the first displayExplanation(1) shows page 0.
    /// </summary>
    int explanationLine = -1;
    string[] dialogTypeArray;
    /// <summary>
    /// Holds one of the dialogTypeArray entries or "finished". It picks which DialogData
    /// displayDialog shows and is rewritten by changeSceneState, buildInteraction, checkResponse
    /// and checkPuzzle.
    /// </summary>
    string dialogType;
    /// <summary>
    /// True once an answer or puzzle has advanced the player's POI index, so neither a retry nor
    /// finished() advances it a second time.
    /// </summary>
    bool answerGivenUpdatePOI;
    /// <summary>
    /// Set before puzzleClone is destroyed; FixedUpdate tests it first, so it never reads the
    /// destroyed clone.
    /// </summary>
    bool puzzleFinished;
    public GameObject message;
    HttpConnection httpConnection;

    void Awake() {
        httpConnection = GetComponent<HttpConnection>();

        // get 2d images and their animator
        scoreQuestionCorrectEffect = GameObject.Find("ScoreQuestionCorrectEffect").GetComponent<ParticleSystem>();
        scoreQuestionFailureEffect = GameObject.Find("ScoreQuestionFailureEffect").GetComponent<ParticleSystem>();
        backgroundSpriteRenderer = GameObject.Find("Background").GetComponent<SpriteRenderer>();
        characterDialogAudioSource = GameObject.Find("CharacterDialog").GetComponent<AudioSource>();        
        characterDialogAudioSource.volume = 0;
        sceneUI = GameObject.Find("SceneUI").GetComponent<SceneUI>();
        sceneUIAnimator = GameObject.Find("SceneUI").GetComponent<Animator>();
        // The POI is chosen by the player's current index, so that index must be set before this
        // scene loads. finished() relies on this when it reloads "scene" for a linked POI.
        poiData = Manager.instance.poiDataArray[Player.instance.getPoiCurrent()];
        characterBackgroundRenderer = GameObject.Find("CharacterBackgroundSprite").GetComponent<SpriteRenderer>();
        leftCharacterRenderer = GameObject.Find("LeftCharacterSprite").GetComponent<SpriteRenderer>();
        rightCharacterRenderer = GameObject.Find("RightCharacterSprite").GetComponent<SpriteRenderer>();
        centerCharacterRenderer = GameObject.Find("CenterCharacterSprite").GetComponent<SpriteRenderer>();
        // Alpha 0 leaves the character backdrop fully transparent, even when later code enables
        // its renderer.
        characterBackgroundRenderer.color = new Color(1f, 1f, 1f, 0f);
        leftCharacterParticleSystem = GameObject.Find("LeftCharacterSprite").GetComponent<ParticleSystem>();
        rightCharacterParticleSystem = GameObject.Find("RightCharacterSprite").GetComponent<ParticleSystem>();
        centerCharacterParticleSystem = GameObject.Find("CenterCharacterSprite").GetComponent<ParticleSystem>();
        movieVideoPlane = GameObject.Find("MovieVideoPlane");
        // The movie plane stays hidden until PlayVideo enables it; okExplanation hides it again.
        movieVideoPlane.GetComponent<MeshRenderer>().enabled = false;
        movieVideoPlayer = movieVideoPlane.GetComponent<VideoPlayer>();
        movieAudioSource = movieVideoPlane.GetComponent<AudioSource>();
        // Routes the video's first audio track through the plane's AudioSource, which PlayVideo
        // and okExplanation start and stop together with the player.
        movieVideoPlayer.SetTargetAudioSource(0, movieAudioSource);
        videoCameraPlane = GameObject.Find("VideoCameraPlane");
        //  ar video camera
        greenVideoPlane = GameObject.Find("GreenVideoPlane");
        // The AR plane becomes visible only when buildInteraction sets up an AR interaction.
        greenVideoPlane.GetComponent<MeshRenderer>().enabled = false;

        // init values
        skipDialog = false;
        currentlyDialog = false;
        // The order of this array is the order changeSceneState walks through. A question always
        // has "afterRetryFailure", which a skip reaches; changeSceneState offers a second attempt
        // there only when the question allows a retry.
        if (poiData.interactionData.questionData != null) {
            dialogTypeArray = new string[] { "before", "afterSuccess", "afterFailure", "afterRetryFailure"};
        }
        else {
            dialogTypeArray = new string[] { "before", "afterSuccess", "afterFailure" };
        }
        // Every scene begins with the "before" dialog.
        dialogType = dialogTypeArray[0];
    }

    void Start() {
        // tracking
        var param = new Dictionary<string, object>();
        // Sends one analytics event per scene opening, keyed by the track ID and the POI ID.
        param.Add("Track", Manager.instance.trackData.ID);
        param.Add("POI", poiData.general.id);
        Analytics.CustomEvent("Scene Opened", param);

        sceneUI.sceneName.text = poiData.general.name;
        sceneUI.introductionName.text = poiData.general.name;
        sceneUI.introductionDescription.text = poiData.general.description;
        // background sprite
        FileUtility.setPictureFromFile(backgroundSpriteRenderer, Application.persistentDataPath + "/Track/POI/background/" + poiData.scene.background + ".jpg");
        backgroundSpriteRenderer.material.SetTexture("_EmissionMap", backgroundSpriteRenderer.sprite.texture);
        // background sound if poi not hidden
        backgroundAudioSource = GameObject.Find("Sound").GetComponent<AudioSource>();
        // Hidden POIs open without vibration or ambient sound.
        if (!poiData.general.hidden) {
            // vibration
            Handheld.Vibrate();

            FileUtility.setAudioSourceFromFile(backgroundAudioSource, Application.persistentDataPath + "/Track/POI/sound/" + poiData.scene.sound + ".wav");
            backgroundAudioSource.Play();
        }
        // if not introduction, then show ready scene and build dialog
        if (!poiData.scene.showIntro) {
            // Jumping straight to SceneReady lets FixedUpdate open the "before" dialog at once;
            // otherwise the dialog waits until the Animator reaches SceneReady.
            sceneUIAnimator.CrossFade("SceneReady", 0);
        }

        // The scene starts with every dialog element hidden; displayDialog shows again only what
        // one line needs.
        resetCharacters();        
    }

    void displayDialog(int step) {
        // init
        UIUtility.showImage(sceneUI.dialogBubbleImage);        
        // Clears all three sides so text from the previous speaker does not stay visible.
        sceneUI.dialogLeftCharacterText.text = string.Empty;
        sceneUI.dialogRightCharacterText.text = string.Empty;
        sceneUI.dialogCenterCharacterText.text = string.Empty;
        sceneUI.dialogLeftCharacterName.text = string.Empty;
        sceneUI.dialogRightCharacterName.text = string.Empty;
        sceneUI.dialogCenterCharacterName.text = string.Empty;
        UIUtility.hideImage(sceneUI.dialogLeftBubbleImage);
        UIUtility.hideImage(sceneUI.dialogRightBubbleImage);
        UIUtility.hideImage(sceneUI.dialogCenterBubbleImage);
        UIUtility.showButton(sceneUI.dialogPreviousButton, Color.white);
        UIUtility.showButton(sceneUI.dialogNextButton, Color.white);
        UIUtility.hideButton(sceneUI.dialogOkButton);

        // get dialog for the right type
        foreach (DialogData dialogData in poiData.dialogList) {
            if (dialogData.type.Equals(dialogType)) {
                // increment
                dialogLine += step;
                // The clamp yields 0 even for an empty list, so each dialog needs at least one
                // discussion entry for the indexing below.
                dialogLine = Math.Max(Math.Min(dialogLine, dialogData.discussionList.Count - 1), 0);

                // buttons
                if (dialogLine == dialogData.discussionList.Count - 1 && dialogLine == 0) {
                    UIUtility.hideButton(sceneUI.dialogNextButton);
                    UIUtility.hideButton(sceneUI.dialogPreviousButton);
                }
                else if (dialogLine == 0) {
                    UIUtility.hideButton(sceneUI.dialogPreviousButton);
                }
                else if (dialogLine == dialogData.discussionList.Count - 1) {
                    UIUtility.hideButton(sceneUI.dialogNextButton);
                }
                if (dialogLine == dialogData.discussionList.Count - 1) {
                    UIUtility.showButton(sceneUI.dialogOkButton, Color.white);
                }

                DiscussionData discussionData = dialogData.discussionList[dialogLine];
                // Matched by code, so each discussion code needs an entry in the same dialog's
                // characterList; a missing entry leaves characterData null.
                CharacterData characterData = dialogData.characterList.Find(item => item.code == discussionData.code);

                // parse color
                Color characterColor;
                // The parse result is ignored, and whatever color the out parameter holds is used.
                ColorUtility.TryParseHtmlString(characterData.color, out characterColor);

                // hide dialog name ; too much information (#45)
                characterData.name = string.Empty;

                // get image for the right character (left, center or right)
                if (characterData.position.Equals("left")) {
                    sceneUI.dialogLeftCharacterName.text = characterData.name;
                    sceneUI.dialogLeftCharacterName.color = characterColor;
                    // The sprite file name joins the character code and the line's animation; for
                    // example, code "A" with animation "talk" loads A_talk.png.
                    FileUtility.setPictureFromFile(leftCharacterRenderer, Application.persistentDataPath + "/Track/Character/sprite/" + characterData.code + "_" + discussionData.animation + ".png");
                    leftCharacterRenderer.enabled = true;
                    rightCharacterRenderer.enabled = false;
                    centerCharacterRenderer.enabled = false;
                    UIUtility.showImage(sceneUI.dialogLeftBubbleImage);
                }
                else if (characterData.position.Equals("right")) {
                    sceneUI.dialogRightCharacterName.text = characterData.name;
                    sceneUI.dialogRightCharacterName.color = characterColor;
                    FileUtility.setPictureFromFile(rightCharacterRenderer, Application.persistentDataPath + "/Track/Character/sprite/" + characterData.code + "_" + discussionData.animation + ".png");
                    leftCharacterRenderer.enabled = false;
                    rightCharacterRenderer.enabled = true;
                    centerCharacterRenderer.enabled = false;
                    UIUtility.showImage(sceneUI.dialogRightBubbleImage);
                }
                else if (characterData.position.Equals("center")) {
                    sceneUI.dialogCenterCharacterName.text = characterData.name;
                    sceneUI.dialogCenterCharacterName.color = characterColor;
                    FileUtility.setPictureFromFile(centerCharacterRenderer, Application.persistentDataPath + "/Track/Character/sprite/" + characterData.code + "_" + discussionData.animation + ".png");
                    leftCharacterRenderer.enabled = false;
                    rightCharacterRenderer.enabled = false;
                    centerCharacterRenderer.enabled = true;
                    UIUtility.showImage(sceneUI.dialogCenterBubbleImage);
                }
                // The shared character backdrop is shown for every position; a position other than
                // left, right or center shows it with no character sprite or bubble.
                characterBackgroundRenderer.enabled = true;
                
                // animate text
                string text = discussionData.text;
                // The coroutine runs over several frames, and the buttons check currentlyDialog
                // while it does.
                StartCoroutine(animateDialogText(text, characterData.sound, characterData));

                break;
            }
        }
    }
	
    /// <summary>
    /// Moves dialogType to the next phase after OK on a fully shown dialog. "afterSuccess" and
    /// "afterRetryFailure" end the scene. From "before", the next entry is "afterSuccess", which is
    /// not shown yet: it only leads into buildInteraction, and the answer check later overwrites
    /// dialogType with the real outcome. From "afterFailure", a question moves on to
    /// "afterRetryFailure" and, if canRetry is set, runs the interaction again; otherwise, or when
    /// there is no question, the scene finishes.
    /// </summary>
    void changeSceneState() {
        // hide characters and clear texts
        leftCharacterRenderer.enabled = false;
        rightCharacterRenderer.enabled = false;
        centerCharacterRenderer.enabled = false;
        sceneUI.dialogLeftCharacterText.text = string.Empty;
        sceneUI.dialogRightCharacterText.text = string.Empty;
        sceneUI.dialogCenterCharacterText.text = string.Empty;
        sceneUI.dialogLeftCharacterName.text = string.Empty;
        sceneUI.dialogRightCharacterName.text = string.Empty;
        sceneUI.dialogCenterCharacterName.text = string.Empty;
        dialogLine = -1;
       
        for (int i = 0; i < dialogTypeArray.Length; i++) {
            // for the current dialog type, select the next one which should be displayed
            if (dialogType.Equals(dialogTypeArray[i])) {
                if (dialogType.Equals("afterSuccess") || dialogType.Equals("afterRetryFailure")) {
                    dialogType = "finished";
                }
                else {
                    if (i+1 < dialogTypeArray.Length) {
                        dialogType = dialogTypeArray[i + 1];
                        // Clears the dialog UI before the interaction takes over the screen.
                        resetCharacters();

                        // if failure and can retry, then show question scene and reset val
                        if (dialogType.Equals("afterRetryFailure")) {
                            if (poiData.interactionData.questionData != null) { 
                                if (poiData.interactionData.questionData.canRetry) {
                                    // Back in SceneReady, introductionDone is already true, so
                                    // FixedUpdate opens nothing there, while the cleared
                                    // interactionDone lets the retry's finished state open the
                                    // dialog. checkResponse keeps dialogType at
                                    // "afterRetryFailure" for a second wrong answer.
                                    sceneUIAnimator.CrossFade("SceneReady", 0);
                                    interactionDone = false;
                                    buildInteraction();
                                }
                                else {
                                    dialogType = "finished";
                                }
                            }
                            else {
                                dialogType = "finished";
                            }
                        }
                        // build interaction for success and failure
                        else if (dialogType.Equals("afterSuccess") || dialogType.Equals("afterFailure")) {
                            buildInteraction();
                        }
                    }
                    else {
                        // Reached when the current type is the last entry, such as "afterFailure"
                        // for a POI without a question.
                        dialogType = "finished";
                    }
                }
                break;
            }
        }
    }

    /// <summary>
    /// Shows explanation page explanationLine+step from explanationData.mediaList, clamped like the
    /// dialog lines, with the Previous, Next and OK buttons set by its position. Each page shows
    /// the first present of text, image or video, plus an optional sound; okExplanation ends the
    /// explanation.
    /// </summary>
    void displayExplanation(int step) {
        // Stops the previous page's sound so that stepping between pages does not overlap their
        // sounds.
        sceneUI.explanationSound.Stop();
        
        UIUtility.showButton(sceneUI.explanationPreviousButton, Color.white);
        UIUtility.showButton(sceneUI.explanationNextButton, Color.white);
        UIUtility.hideButton(sceneUI.explanationOkButton);
        
        // increment
        explanationLine += step;
        // With an empty mediaList the clamp gives 0 and the loop below finds no page, so nothing
        // is shown.
        explanationLine = Math.Max(Math.Min(explanationLine, poiData.interactionData.explanationData.mediaList.Count - 1), 0);

        // parse data
        for (int i = 0; i < poiData.interactionData.explanationData.mediaList.Count; ++i) {
            if (i == explanationLine) {
                MediaData mediaData = poiData.interactionData.explanationData.mediaList[i];

                // hide all media
                sceneUI.explanationTextObject.SetActive(false);
                sceneUI.explanationImageObject.SetActive(false);
                sceneUI.explanationVideoObject.SetActive(false);

                // buttons update
                if (explanationLine == poiData.interactionData.explanationData.mediaList.Count - 1 && explanationLine == 0) {
                    UIUtility.hideButton(sceneUI.explanationNextButton);
                    UIUtility.hideButton(sceneUI.explanationPreviousButton);
                }
                else if (explanationLine == 0) {
                    UIUtility.hideButton(sceneUI.explanationPreviousButton);
                }
                else if (explanationLine == poiData.interactionData.explanationData.mediaList.Count - 1) {
                    UIUtility.hideButton(sceneUI.explanationNextButton);
                }
                if (explanationLine == poiData.interactionData.explanationData.mediaList.Count - 1) {
                    UIUtility.showButton(sceneUI.explanationOkButton, Color.white);
                }

                // show media
                if (mediaData.text != null) {
                    // Without a title, the title bar is hidden and the text panel is moved to y -9
                    // with height 465 to fill the freed space.
                    if (mediaData.title == null) {
                        sceneUI.explanationTitle.SetActive(false);
                        // #49 text start up top
                        RectTransform textRectTransform = sceneUI.explanationTextObject.GetComponentInChildren<Image>(true).GetComponent<RectTransform>();
                        textRectTransform.localPosition = new Vector3(0f, -9, 0f);
                        textRectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x, 465);
                    }
                    else {
                        sceneUI.explanationTitle.GetComponentInChildren<Text>(true).text = mediaData.title;
                        sceneUI.explanationTitle.SetActive(true);
                    }
                    sceneUI.explanationTextObject.SetActive(true);
                    sceneUI.explanationText.text = mediaData.text;
                    // A value of 1 puts the scrollbar back at the top for the new text.
                    sceneUI.explanationScrollbar.GetComponent<Scrollbar>().value = 1f;
                }
                else if (mediaData.image != null) {
                    if (mediaData.title == null) {
                        sceneUI.explanationTitle.SetActive(false);
                        // #49 text start up top
                        RectTransform textRectTransform = sceneUI.explanationImageObject.GetComponentInChildren<Image>(true).GetComponent<RectTransform>();
                        textRectTransform.localPosition = new Vector3(0f, -9, 0f);
                        textRectTransform.sizeDelta = new Vector2(textRectTransform.sizeDelta.x, 465);
                    }
                    else {
                        sceneUI.explanationTitle.GetComponentInChildren<Text>(true).text = mediaData.title;
                        sceneUI.explanationTitle.SetActive(true);
                    }
                    sceneUI.explanationImageObject.SetActive(true);
                    FileUtility.setPictureFromFile(sceneUI.explanationImage, Application.persistentDataPath + "/Track/POI/data/image/" + mediaData.image + ".jpg");
                }
                else if (mediaData.video != null) {
                    // if video then hide background picture
                    backgroundSpriteRenderer.enabled = false;

                    if (mediaData.title == null) {
                        sceneUI.explanationTitle.SetActive(false);
                    }
                    sceneUI.explanationVideoObject.SetActive(true);
                        
                    movieVideoPlayer.url = Application.persistentDataPath + "/Track/POI/data/video/" + mediaData.video + ".mp4";
                    StartCoroutine(PlayVideo());
                    UIUtility.showButton(sceneUI.explanationPreviousButton, Color.white);
                }
                // The sound is independent of the page kind, so a text, image or video page can
                // also play one.
                if (mediaData.sound != null) {
                    FileUtility.setAudioSourceFromFile(sceneUI.explanationSound, Application.persistentDataPath + "/Track/POI/data/sound/" + mediaData.sound + ".wav");
                    sceneUI.explanationSound.Play();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Starts the POI's single interaction, chosen as the first non-null of explanation, question,
    /// video camera, AR video camera and puzzle, by setting the matching Animator trigger and
    /// preparing its UI. When none is present, dialogType becomes "finished", which okDialog turns
    /// into finished(). Each interaction later moves the Animator to a finished state, which
    /// FixedUpdate answers with the outcome dialog.
    /// </summary>
    void buildInteraction() {
        InteractionData interactionData = poiData.interactionData;
     
        if (interactionData.explanationData != null) {
            sceneUIAnimator.SetTrigger("sceneExplanationTrigger");
            displayExplanation(1);
        }
        else if (interactionData.questionData != null) {
            sceneUIAnimator.SetTrigger("sceneQuestionTrigger");
            sceneUI.questionText.text = interactionData.questionData.question;
            UIUtility.hideButton(sceneUI.questionChoice1);
            UIUtility.hideButton(sceneUI.questionChoice2);
            UIUtility.hideButton(sceneUI.questionChoice3);
            // An empty answerList means a free-text question answered through questionAnswerField
            // and manualChoice; otherwise the field is deactivated and up to three choice buttons
            // are filled.
            if (interactionData.questionData.answerList.Count > 0) {
                // GameObject.Find only sees active objects, so once the field has been deactivated
                // it returns null and this step is skipped.
                if (GameObject.Find("questionAnswerField") != null) {
                    GameObject.Find("questionAnswerField").SetActive(false);
                }
                // Counts above three match no case and leave all three choice buttons hidden.
                switch (interactionData.questionData.answerList.Count) {
                    case 1:
                        UIUtility.showButton(sceneUI.questionChoice1, Color.black);
                        sceneUI.questionChoice1.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[0];
                    break;
                    case 2:
                        UIUtility.showButton(sceneUI.questionChoice1, Color.black);
                        sceneUI.questionChoice1.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[0];
                        UIUtility.showButton(sceneUI.questionChoice2, Color.black);
                        sceneUI.questionChoice2.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[1];
                    break;
                    case 3:
                        UIUtility.showButton(sceneUI.questionChoice1, Color.black);
                        sceneUI.questionChoice1.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[0];
                        UIUtility.showButton(sceneUI.questionChoice2, Color.black);
                        sceneUI.questionChoice2.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[1];
                        UIUtility.showButton(sceneUI.questionChoice3, Color.black);
                        sceneUI.questionChoice3.GetComponentInChildren<Text>().text = interactionData.questionData.answerList[2];
                    break;
                }
            }
        }
        else if (interactionData.videoCameraData != null) {
            // update scene
            sceneUIAnimator.SetTrigger("sceneVideoCameraTrigger");
            
            // start video camera window
            videoCameraPlane.GetComponent<VideoCamera>().init(interactionData.videoCameraData.useFrontCamera);

            // remove background
            backgroundSpriteRenderer.enabled = false;
            // The scene sprites are hidden so the camera image can be seen; stopCameraVideoScene
            // shows them again.
            characterBackgroundRenderer.enabled = false;
            leftCharacterRenderer.enabled = false;
            rightCharacterRenderer.enabled = false;
            centerCharacterRenderer.enabled = false;

            // update image
            if (interactionData.videoCameraData.overlayImage != null) {
                FileUtility.setPictureFromFile(sceneUI.videoCameraOverlayImage, Application.persistentDataPath + "/Track/POI/data/overlay/" + interactionData.videoCameraData.overlayImage + ".png");
            }
            else {
                sceneUI.videoCameraOverlayImage.enabled = false;
            }
        }
        else if (interactionData.arVideoCameraData != null) {
            // update scene
            sceneUIAnimator.SetTrigger("sceneARVideoCameraTrigger");

            // start video camera window
            videoCameraPlane.GetComponent<VideoCamera>().init(false);

            // remove background
            backgroundSpriteRenderer.enabled = false;
            characterBackgroundRenderer.enabled = false;
            leftCharacterRenderer.enabled = false;
            rightCharacterRenderer.enabled = false;
            centerCharacterRenderer.enabled = false;

            // update values for the distance
            greenVideoPlane.transform.Translate(new Vector3(0f, -interactionData.arVideoCameraData.distanceFactor, 0f));
            // update scale
            float scaleAmount;
            // The plane is moved down by distanceFactor and grown by scaleFactor on x and z while
            // y stays 1; for example, a scale of 1.0 with scaleFactor 0.5 becomes (1.5, 1, 1.5).
            scaleAmount = greenVideoPlane.transform.localScale.x + interactionData.arVideoCameraData.scaleFactor;
            greenVideoPlane.transform.localScale = new Vector3(scaleAmount, 1f, scaleAmount);

            // update rotation
            int horizontalDegree = interactionData.arVideoCameraData.horizontalDegree + 180;

            // display it
            greenVideoPlane.GetComponent<MeshRenderer>().enabled = true;

            // rotate it
            greenVideoPlane.transform.RotateAround(Camera.main.transform.position, Vector3.left, interactionData.arVideoCameraData.verticalDegree);
            // Both rotations pivot on the main camera's position: first about the left axis by
            // verticalDegree, then about the up axis by horizontalDegree+180. A horizontalDegree
            // of 30 therefore turns the plane 210 degrees around the camera.
            greenVideoPlane.transform.RotateAround(Camera.main.transform.position, Vector3.up, horizontalDegree);
        
            // update color
            Color colorToSee;
            ColorUtility.TryParseHtmlString(interactionData.arVideoCameraData.greenColor, out colorToSee);
            greenVideoPlane.GetComponent<MeshRenderer>().materials[0].SetColor("_Color", colorToSee);

            VideoPlayer greenVideoPlayer = greenVideoPlane.GetComponent<VideoPlayer>();
            greenVideoPlayer.url = Application.persistentDataPath + "/Track/POI/data/video/" + interactionData.arVideoCameraData.greenMovie + ".mp4";
            greenVideoPlayer.Play();
        }
        else if (interactionData.puzzleData != null) {
            sceneUIAnimator.SetTrigger("scenePuzzleTrigger");
            // Each puzzle interaction clones the prefab, and checkPuzzle destroys the clone.
            puzzleClone = Instantiate(puzzle);
            puzzleClone.GetComponent<ST_PuzzleDisplay>().PuzzleImage = FileUtility.getTexture(Application.persistentDataPath + "/Track/POI/data/image/" + interactionData.puzzleData.image + ".jpg");
        }
        else {
            dialogType = "finished";
        }
    }

    /// <summary>
    /// Hides every dialog element and character sprite. It runs at the start, before each new phase
    /// and when the scene ends; displayDialog shows again only what one line needs.
    /// </summary>
    void resetCharacters() {
        UIUtility.hideImage(sceneUI.dialogBubbleImage);        
        UIUtility.hideButton(sceneUI.dialogPreviousButton);
        UIUtility.hideButton(sceneUI.dialogNextButton);
        UIUtility.hideButton(sceneUI.dialogOkButton);
        UIUtility.hideImage(sceneUI.dialogLeftBubbleImage);
        UIUtility.hideImage(sceneUI.dialogRightBubbleImage);
        UIUtility.hideImage(sceneUI.dialogCenterBubbleImage);
        sceneUI.dialogLeftCharacterName.text = string.Empty;
        sceneUI.dialogRightCharacterName.text = string.Empty;
        sceneUI.dialogCenterCharacterName.text = string.Empty;
        characterBackgroundRenderer.enabled = false;
        leftCharacterRenderer.enabled = false;
        rightCharacterRenderer.enabled = false;
        centerCharacterRenderer.enabled = false;
    }

    /// <summary>
    /// Types the text into the speaking side's Text element one letter per frame, with
    /// currentlyDialog set for the duration. Once skipDialog is set, the remaining letters are
    /// appended without sound or yield, so the rest of the line appears in that same frame. For
    /// example, "Hello" without a skip grows over five frames, playing the character sound at each
    /// letter.
    /// </summary>
    IEnumerator animateDialogText(string text, string sound, CharacterData character) {
        Text dialogText = null;
        currentlyDialog = true;
        skipDialog = false;

        // check character position to get the good text element
        if (character.position.Equals("left")) {
            dialogText = sceneUI.dialogLeftCharacterText;
            // Points the dialog ScrollRect at the speaking side's text so scrolling follows that
            // text.
            sceneUI.dialogPanel.GetComponentInChildren<ScrollRect>().content = sceneUI.dialogLeftCharacterText.rectTransform;
        }
        else if (character.position.Equals("right")) {
            dialogText = sceneUI.dialogRightCharacterText;
            sceneUI.dialogPanel.GetComponentInChildren<ScrollRect>().content = sceneUI.dialogRightCharacterText.rectTransform;
        }
        else if (character.position.Equals("center")) {
            dialogText = sceneUI.dialogCenterCharacterText;
            sceneUI.dialogPanel.GetComponentInChildren<ScrollRect>().content = sceneUI.dialogCenterCharacterText.rectTransform;
        }
        // change text color
        Color textColor;
        ColorUtility.TryParseHtmlString(character.color, out textColor);
        // The position must be left, right or center, because any other value leaves dialogText
        // null here.
        dialogText.color = textColor;

        // Letters are appended to the existing text; displayDialog clears all three Text elements
        // before each line.
        foreach (char letter in text.ToCharArray()) {
            dialogText.text += letter;
            // if not skipping, play sound for each letter
            if (!skipDialog) {
                // play character sound
                if (sound != null) {
                    // The sound file is reloaded and replayed for every letter, with the pitch
                    // varied within ±10% so repeated letters do not sound identical.
                    FileUtility.setAudioSourceFromFile(characterDialogAudioSource, Application.persistentDataPath + "/Track/Character/sound/" + sound + ".wav");
                    characterDialogAudioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
                    characterDialogAudioSource.Play();
                }

                // scroll down to last letters if needed
                sceneUI.dialogScrollbar.GetComponent<Scrollbar>().value = 0f;
                yield return null;
            }
        }
        currentlyDialog = false;
    }

    /// <summary>
    /// Runs only while the dialog canvas is enabled, animating the bubble and any character whose
    /// particle system is playing.
    /// </summary>
    void Update() {
        // bubble animation
        if (sceneUI.dialogCanvas.enabled) {
            // The bubble scale bounces between about 0.98 and 1 in steps of 0.0005, about 40
            // frames each way: at 1 the step turns negative, and at 0.98 or below it turns
            // positive.
            float value = 0.0005f;
            if (dialogBubbleScale >= 1) {
                dialogBubbleScaleAmount = -value;
            }
            else if (dialogBubbleScale <= 0.98f) {
                dialogBubbleScaleAmount = value;
            }
            dialogBubbleScale += dialogBubbleScaleAmount;
            sceneUI.dialogBubblePanel.transform.localScale = new Vector3(dialogBubbleScale, dialogBubbleScale, 1);

            // character animation
            float characterValue = 0.01f;
            // characterRotation swings between 0.2 and -0.2 by 0.01 per frame. Because Rotate adds
            // it to the current angle every frame, the sprite rocks back and forth instead of
            // spinning.
            if (characterRotation >= 0.2f) {
                characterRotationAmount = -characterValue;
            }
            else if (characterRotation <= -0.2f) {
                characterRotationAmount = characterValue;
            }
            characterRotation += characterRotationAmount;

            // Only characters whose particle system is playing rock.
            if (leftCharacterParticleSystem.isPlaying) {
                leftCharacterRenderer.transform.Rotate(new Vector3(0, 0f, characterRotation));
            }
            if (centerCharacterParticleSystem.isPlaying) {
                centerCharacterRenderer.transform.Rotate(new Vector3(0, 0f, characterRotation));
            }
            if (rightCharacterParticleSystem.isPlaying) {
                rightCharacterRenderer.transform.Rotate(new Vector3(0, 0f, characterRotation));
            }
        }
    }

    /// <summary>
    /// Polls the UI Animator's base layer every physics step and reacts to states by their short
    /// name hash. Since it sees the same state on many steps, the done flags make each state open
    /// its dialog only once. It also drives the AR camera from the gyroscope and watches for puzzle
    /// completion.
    /// </summary>
    void FixedUpdate() {
        // state machine
        AnimatorStateInfo currentBaseState = sceneUIAnimator.GetCurrentAnimatorStateInfo(0);
        // SceneReady opens the "before" dialog once.
        if (currentBaseState.shortNameHash.Equals(Animator.StringToHash("SceneReady"))) {
            if (!introductionDone) {
                displayDialog(1);
                introductionDone = true;
            }
        }
        else if (currentBaseState.shortNameHash.Equals(Animator.StringToHash("SceneQuestionFinished")) ||
                 currentBaseState.shortNameHash.Equals(Animator.StringToHash("SceneExplanationFinished")) ||
                 currentBaseState.shortNameHash.Equals(Animator.StringToHash("SceneVideoCameraFinished")) || 
                 currentBaseState.shortNameHash.Equals(Animator.StringToHash("SceneARVideoCameraFinished"))) {
            // Any finished interaction state opens the outcome dialog that dialogType currently
            // names.
            if (!interactionDone) {
                displayDialog(1);
                interactionDone = true;

                // reset camera rotation
                Camera.main.transform.rotation = new Quaternion(0f, 0f, 0f, 1f);
            }
        }

        // #55 Gyro in AR 
        if (sceneUI.arVideoCameraCanvas.enabled) {
            if (sceneUIAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(Animator.StringToHash("SceneARVideoCamera"))) {
                Camera.main.transform.rotation = Input.gyro.attitude;
                Camera.main.transform.Rotate(0f, 0f, 180f, Space.Self); // Swap "handedness" of quaternion from gyro.
                Camera.main.transform.Rotate(90f, 180f, 0f, Space.World); // Rotate to make sense as a camera pointing out the back of your device.
            }
            else {
                // reset camera rotation
                Camera.main.transform.rotation = new Quaternion(0f, 0f, 0f, 1f);
            }
        }

        if (sceneUI.puzzleCanvas.enabled) {
            if (sceneUIAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash.Equals(Animator.StringToHash("ScenePuzzle"))) {
                // puzzleFinished is tested first so that the clone is not read after checkPuzzle
                // has destroyed it; a completed puzzle counts as a success.
                if (!puzzleFinished && puzzleClone.GetComponent<ST_PuzzleDisplay>().Complete) {
                    checkPuzzle(true);
                }
            }
        }
    }

    /// <summary>
    /// Grades an answer, advances the player's POI, sets dialogType to the outcome dialog, adds the
    /// score and moves the Animator to SceneQuestionFinished, either directly or after the score
    /// animation. The string "questionSkipped", sent by skipConfirmed, is handled as a skip.
    /// </summary>
    void checkResponse(string responseGiven) {
        // parse
        InteractionData interactionData = poiData.interactionData;

        bool good = false;
        int solutionGivenInt;
        int solutionInt;
        // If both the answer and the solution parse as integers, they match within solutionMargin:
        // with solution "1200" and margin 50, "1180" differs by 20 and passes, while "1260" fails.
        // Otherwise the strings are compared case-insensitively, so "Paris" equals "paris".
        bool isNumeric = int.TryParse(responseGiven, out solutionGivenInt);
        if (isNumeric && int.TryParse(interactionData.questionData.solution, out solutionInt)) {
            if (Math.Abs(solutionGivenInt - solutionInt) <= interactionData.questionData.solutionMargin) {
                good = true;
            }
        }
        else {
            if (interactionData.questionData.solution.ToLower().Equals(responseGiven.ToLower())) {
                good = true;
            }
        }
        
        // Only the first answer advances the POI index, so a retry does not skip a POI.
        if (!answerGivenUpdatePOI) {
            Player.instance.setPoiCurrent(Player.instance.getPoiCurrent() + 1);
        }
        answerGivenUpdatePOI = true;
                
        // update points
        if (good) {
            // scoreSuccess is added whether or not givesScore is set; givesScore only decides the
            // display, sound and animation.
            dialogType = "afterSuccess";
            Player.instance.setScore(Player.instance.getScore() + interactionData.questionData.scoreSuccess);
            if (interactionData.questionData.givesScore) {
                sceneUI.scoreText.text = "+" + interactionData.questionData.scoreSuccess;
                sceneUIAnimator.SetTrigger("sceneQuestionSuccessFinishedTrigger");
                backgroundAudioSource.clip = Resources.Load<AudioClip>("Sound/scoreUp");
                backgroundAudioSource.Play();
            }
        }
        else {
            if (responseGiven != "questionSkipped") {
                // first attempt at this question
                if (dialogType != "afterRetryFailure") {
                    dialogType = "afterFailure";
                    if (interactionData.questionData.givesScore) {
                        Player.instance.setScore(Player.instance.getScore() + interactionData.questionData.scoreFailure);
                        sceneUI.scoreText.text = interactionData.questionData.scoreFailure.ToString();
                    }
                }
                // second attempt at this question
                else {
                    if (interactionData.questionData.givesScore) {
                        Player.instance.setScore(Player.instance.getScore() + interactionData.questionData.scoreRetryFailure);
                        sceneUI.scoreText.text = interactionData.questionData.scoreRetryFailure.ToString();
                    }
                }
            }
            else {
                // A confirmed skip goes straight to the retry-failure dialog, so no second attempt
                // follows.
                dialogType = "afterRetryFailure";
                if (interactionData.questionData.givesScore) {
                    Player.instance.setScore(Player.instance.getScore() + interactionData.questionData.scoreSkip);
                    sceneUI.scoreText.text = interactionData.questionData.scoreSkip.ToString();
                }
            }
            if (interactionData.questionData.givesScore) {
                sceneUIAnimator.SetTrigger("sceneQuestionFailureFinishedTrigger");
                backgroundAudioSource.clip = Resources.Load<AudioClip>("Sound/scoreDown");
                backgroundAudioSource.Play();
            }
        }

        // enable animations for points effect
        if (interactionData.questionData.givesScore) {
            // The delay is the length of whichever clip named SceneQuestionSuccessFinished or
            // SceneQuestionFailureFinished comes first in the controller, for success and failure
            // alike; if neither exists, it stays 0.
            float lengthOfAnimation = 0;
            RuntimeAnimatorController runtimeAnimatorController = sceneUIAnimator.runtimeAnimatorController;
            for (int i = 0; i < runtimeAnimatorController.animationClips.Length; i++) {
                if (runtimeAnimatorController.animationClips[i].name == "SceneQuestionSuccessFinished" || runtimeAnimatorController.animationClips[i].name == "SceneQuestionFailureFinished") {
                    lengthOfAnimation = runtimeAnimatorController.animationClips[i].length;
                    break;
                }
            }

            ParticleSystem particleSystem;
            if (good) {
                particleSystem = scoreQuestionCorrectEffect;
            }
            else {
                particleSystem = scoreQuestionFailureEffect;
            }
            // The effect starts now; after the clip length it is cleared and
            // sceneQuestionFinishedTrigger moves the Animator on to the finished state.
            StartCoroutine(WaitAndPlayEffect(0f, particleSystem));
            StartCoroutine(WaitAndStopEffect(lengthOfAnimation, particleSystem));
            StartCoroutine(WaitAndStartAnimation(lengthOfAnimation, "sceneQuestionFinishedTrigger"));
        }
        // don't use scores
        else {
            // Without scores the Animator jumps to SceneQuestionFinished, which FixedUpdate
            // answers with the outcome dialog.
            sceneUIAnimator.CrossFade("SceneQuestionFinished", 0);
        }
    }

    /// <summary>
    /// Follows the same flow as checkResponse for a puzzle, with true coming from FixedUpdate on
    /// completion and false from a confirmed skip. Every call advances the POI index, there is no
    /// retry, and the puzzle clone is destroyed at the end.
    /// </summary>
    void checkPuzzle(bool correctAnswer) {
        answerGivenUpdatePOI = true;
        Player.instance.setPoiCurrent(Player.instance.getPoiCurrent() + 1);
        puzzleFinished = true;
        
        // update points
        InteractionData interactionData = poiData.interactionData;
        if (correctAnswer) {
            dialogType = "afterSuccess";
            Player.instance.setScore(Player.instance.getScore() + interactionData.puzzleData.scoreSuccess);
            if (interactionData.puzzleData.givesScore) {
                sceneUI.scoreText.text = "+" + interactionData.puzzleData.scoreSuccess;
                sceneUIAnimator.SetTrigger("sceneQuestionSuccessFinishedTrigger");
                backgroundAudioSource.clip = Resources.Load<AudioClip>("Sound/scoreUp");
                backgroundAudioSource.Play();
            }
        }
        else {
            dialogType = "afterFailure";
            if (interactionData.puzzleData.givesScore) {
                // A skipped puzzle scores scoreSkip only when givesScore is set.
                Player.instance.setScore(Player.instance.getScore() + interactionData.puzzleData.scoreSkip);
                sceneUI.scoreText.text = interactionData.puzzleData.scoreSkip.ToString();
            }
            if (interactionData.puzzleData.givesScore) {
                sceneUIAnimator.SetTrigger("sceneQuestionFailureFinishedTrigger");
                backgroundAudioSource.clip = Resources.Load<AudioClip>("Sound/scoreDown");
                backgroundAudioSource.Play();
            }
        }

        // enable animations for points effect
        if (interactionData.puzzleData.givesScore) {
            float lengthOfAnimation = 0;
            RuntimeAnimatorController runtimeAnimatorController = sceneUIAnimator.runtimeAnimatorController;
            for (int i = 0; i < runtimeAnimatorController.animationClips.Length; i++) {
                if (runtimeAnimatorController.animationClips[i].name == "SceneQuestionSuccessFinished" || runtimeAnimatorController.animationClips[i].name == "SceneQuestionFailureFinished") {
                    lengthOfAnimation = runtimeAnimatorController.animationClips[i].length;
                    break;
                }
            }
            ParticleSystem particleSystem;
            if (correctAnswer) {
                particleSystem = scoreQuestionCorrectEffect;
            }
            else {
                particleSystem = scoreQuestionFailureEffect;
            }
            StartCoroutine(WaitAndPlayEffect(0f, particleSystem));
            // The puzzle timing adds 1 second before clearing the effect and 0.7 seconds before
            // the finished trigger, so a 2-second clip gives 3 s and 2.7 s.
            StartCoroutine(WaitAndStopEffect(lengthOfAnimation + 1f, particleSystem));
            StartCoroutine(WaitAndStartAnimation(lengthOfAnimation + 0.7f, "sceneQuestionFinishedTrigger"));
        }
        // don't use scores
        else {
            sceneUIAnimator.CrossFade("SceneQuestionFinished", 0);
        }
        // The clone is destroyed at once, while the score animation is still running.
        Destroy(puzzleClone);
    }

    IEnumerator WaitAndPlayEffect(float waitTime, ParticleSystem particleSystem) {
        yield return new WaitForSeconds(waitTime);
        particleSystem.Play();
    }

    /// <summary>
    /// StopEmittingAndClear with true also applies to child systems and removes particles already
    /// emitted.
    /// </summary>
    IEnumerator WaitAndStopEffect(float waitTime, ParticleSystem particleSystem) {
        yield return new WaitForSeconds(waitTime);
        particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
    }

    /// <summary>
    /// Sets an Animator trigger after waitTime, so the state change waits for the score animation
    /// to play.
    /// </summary>
    IEnumerator WaitAndStartAnimation(float waitTime, String nextAnimationTrigger) {
        yield return new WaitForSeconds(waitTime);
        sceneUIAnimator.SetTrigger(nextAnimationTrigger);
    }

    /// <summary>
    /// The movie plane becomes visible only here, when playback starts; okExplanation hides it and
    /// stops both the player and its audio.
    /// </summary>
    IEnumerator PlayVideo() {
        movieVideoPlayer.Prepare();

        while (!movieVideoPlayer.isPrepared) {
            yield return new WaitForSeconds(1);
            break;
        }
        movieVideoPlane.GetComponent<MeshRenderer>().enabled = true;
        movieVideoPlayer.Play();
        movieAudioSource.Play();
    }

    public void openMenu() {
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// The page buttons step by one page, and displayExplanation clamps the range.
    /// </summary>
    public void nextExplanation() {
        displayExplanation(1);
    }

    public void previousExplanation() {
        displayExplanation(-1);
    }

    /// <summary>
    /// Closes the explanation: it restores the background hidden for video pages, stops the movie
    /// and sounds, and fires the trigger whose finished state FixedUpdate turns into the outcome
    /// dialog.
    /// </summary>
    public void okExplanation() {
        backgroundSpriteRenderer.enabled = true;
        movieVideoPlane.GetComponent<MeshRenderer>().enabled = false;
        movieVideoPlayer.Stop();
        movieAudioSource.Stop();
        sceneUI.explanationSound.Stop();
        sceneUIAnimator.SetTrigger("sceneExplanationFinishedTrigger");
    }

    /// <summary>
    /// The coroutine may show a photo upload prompt before stopCameraVideoScene ends the
    /// interaction.
    /// </summary>
    public void okVideoCamera() {
        // take picture if needed, then close
        StartCoroutine(videoCameraCoroutine());
    }

    /// <summary>
    /// Ends the AR interaction. The trigger leads to SceneARVideoCameraFinished, which FixedUpdate
    /// answers with the outcome dialog; the webcam, green video and plane are then stopped and the
    /// scene sprites shown again.
    /// </summary>
    public void okARVideoCamera() {
        // finish
        sceneUIAnimator.SetTrigger("sceneARVideoCameraFinishedTrigger");

        // remove planes
        videoCameraPlane.GetComponent<MeshRenderer>().enabled = false;

        // release camera
        videoCameraPlane.GetComponent<VideoCamera>().webcamTexture.Stop();

        VideoPlayer newVideoPlayer = greenVideoPlane.GetComponent<VideoPlayer>();
        newVideoPlayer.Stop();

        greenVideoPlane.GetComponent<MeshRenderer>().enabled = false;

        backgroundSpriteRenderer.enabled = true;
        characterBackgroundRenderer.enabled = true;
        leftCharacterRenderer.enabled = true;
        rightCharacterRenderer.enabled = true;
        centerCharacterRenderer.enabled = true;
    }

    /// <summary>
    /// While a line is typing, the first press only sets skipDialog so the line completes; the next
    /// press steps to another line. previousDialog works the same way, stepping backwards.
    /// </summary>
    public void nextDialog() {
        if (currentlyDialog) {
            if (!skipDialog) {
                skipDialog = true;
            }
        }
        else {
            displayDialog(1);
        }
    }

    public void previousDialog() {
        if (currentlyDialog) {
            if (!skipDialog) {
                skipDialog = true;
            }
        }
        else {
            displayDialog(-1);
        }
    }

    /// <summary>
    /// Follows the same skip rule as nextDialog, otherwise moving to the next phase. The finished
    /// check runs after either branch, so the press that sets dialogType to "finished" also closes
    /// the scene.
    /// </summary>
    public void okDialog() {
        if (currentlyDialog) {
            if (!skipDialog) {
                skipDialog = true;
            }
        }
        else {
            changeSceneState();
        }
        
        if (dialogType.Equals("finished")) {
            // reset characters images
            resetCharacters();

            finished();
        }
    }

    /// <summary>
    /// Ends the scene: it sets load trace to 1, advances the POI index unless an answer already
    /// did, and loads the next view. A POI linked to the next one reloads "scene", whose Awake then
    /// reads the new current POI; the end of the track, or an unlinked POI, loads the map through
    /// LoadingScene.
    /// </summary>
    void finished() {
        // go back to trace map style
        Player.instance.setLoadTrace(1);

        if (!answerGivenUpdatePOI) {
            Player.instance.setPoiCurrent(Player.instance.getPoiCurrent() + 1);
        }
        // check track status : if track is finished, then go back to the map (else, include match to new track map view or not)
        if (!Manager.instance.isEndOfTrack()) {
            if (Manager.instance.isCurrentPOILinkedToAnother(Player.instance.getPoiCurrent())) {
                SceneManager.LoadScene("scene");
            }
            else {
                StartCoroutine(gameObject.GetComponent<LoadingScene>().LoadAsync("map"));
            }
        }
        else {
            StartCoroutine(gameObject.GetComponent<LoadingScene>().LoadAsync("map"));
        }
    }

    /// <summary>
    /// Each choice button submits its own label text as the answer, so the labels are exactly the
    /// strings that checkResponse compares.
    /// </summary>
    public void choice1() {
        checkResponse(sceneUI.questionChoice1.GetComponentInChildren<Text>().text);
    }

    public void choice2() {
        checkResponse(sceneUI.questionChoice2.GetComponentInChildren<Text>().text);
    }

    public void choice3() {
        checkResponse(sceneUI.questionChoice3.GetComponentInChildren<Text>().text);
    }

    /// <summary>
    /// Free-text answers come from questionAnswerField and are graded the same way.
    /// </summary>
    public void manualChoice() {
        checkResponse(sceneUI.questionAnswerField.text);
    }

    /// <summary>
    /// Asks for confirmation, quoting scoreSkip, before skipping; skipConfirmed receives the reply.
    /// </summary>
    public void skip() {
        GameObject messaging = Instantiate(message);
        messaging.GetComponent<Message>().setMessage("Voulez-vous vraiment passer cette question?\nVous allez perdre " + poiData.interactionData.questionData.scoreSkip + " points.", "OK", "Annuler", new OnMessageHandler(skipConfirmed));
    }

    public void skipConfirmed(System.Object sender, MessageHandlerArgs e) {
        // check result
        if (e.ok) {
            // This string marks a skip for checkResponse.
            checkResponse("questionSkipped");
        }
    }

    /// <summary>
    /// Shows the same confirmation for puzzles, quoting the puzzle's scoreSkip.
    /// </summary>
    public void puzzleSkip() {
        GameObject messaging = Instantiate(message);
        messaging.GetComponent<Message>().setMessage("Voulez-vous vraiment passer ce puzzle?\nVous allez perdre " + poiData.interactionData.puzzleData.scoreSkip + " points.", "OK", "Annuler", new OnMessageHandler(puzzleSkipConfirmed));
    }

    public void puzzleSkipConfirmed(System.Object sender, MessageHandlerArgs e) {
        // check result
        if (e.ok) {
            // A skipped puzzle is graded as a failure.
            checkPuzzle(false);
        }
    }

    /// <summary>
    /// Ends the video camera interaction, first taking a screenshot when takePicture is set. A
    /// validated player is asked whether to upload the photo, and uploadPhotoConfirmed closes the
    /// camera afterwards; otherwise the camera closes right away.
    /// </summary>
    public IEnumerator videoCameraCoroutine() {
        // take picture
        if (poiData.interactionData.videoCameraData.takePicture) {
            UIUtility.hideImage(sceneUI.videoCameraBottomImage);
            UIUtility.hideButton(sceneUI.videoCameraOkButton);
            // Waits 0.2 s so the hidden bottom image and OK button are gone from the captured
            // frame.
            yield return new WaitForSeconds(0.2f);
            // Writes photo.png with a superSize of 1, which is screen resolution;
            // uploadPhotoConfirmed reads the file from persistentDataPath.
            ScreenCapture.CaptureScreenshot("photo.png", 1);
            yield return new WaitForEndOfFrame();

            // confirm message before upload
            if (Player.instance.isValidated()) {
                GameObject messaging = Instantiate(message);
                messaging.GetComponent<Message>().setMessage("Voulez-vous uploader votre photo en ligne?", "OK", "Annuler", new OnMessageHandler(uploadPhotoConfirmed));
            }
            else {
                GameObject messaging = Instantiate(message);
                messaging.GetComponent<Message>().setMessage("Vous ne pouvez pas uploader votre photo car vous n'avez pas crée de profil.", "OK");

                // close
                stopCameraVideoScene();
            }
        }
        else {
            // close
            stopCameraVideoScene();
        }
    }

    /// <summary>
    /// Uploads the saved photo under photo/ with a name built from the player's email, then reports
    /// OK, or NOK with its error, in a message. Whatever the status, the callback closes the camera
    /// interaction, and declining closes it too.
    /// </summary>
    public void uploadPhotoConfirmed(System.Object sender, MessageHandlerArgs e) {
        if (e.ok) {
            string picturePath = Application.persistentDataPath + "/photo.png";

            // upload
            string pictureName = Player.instance.getEmail() + ".png";
            httpConnection.StartCoroutine(httpConnection.uploadPicture("photo/" + pictureName, picturePath, (responseData) => {
                if (responseData.status == "OK") {
                    string result = "Votre photo a bien été uploadée.";
                    GameObject messaging = Instantiate(message);
                    messaging.GetComponent<Message>().setMessage(result, "OK");
                }
                else if (responseData.status == "NOK") {
                    string result = string.Format("Erreur\n{0}", responseData.error);
                    GameObject messaging = Instantiate(message);
                    messaging.GetComponent<Message>().setMessage(result, "OK");
                }

                // close
                stopCameraVideoScene();
            }));                    
        }
        else {
            // close
            stopCameraVideoScene();
        }
    }

    /// <summary>
    /// Closes the video camera interaction: the trigger leads to SceneVideoCameraFinished for
    /// FixedUpdate, the webcam is released, and the sprites hidden by buildInteraction are shown
    /// again.
    /// </summary>
    void stopCameraVideoScene() {
        // update scene
        sceneUIAnimator.SetTrigger("sceneVideoCameraFinishedTrigger");

        // remove image
        videoCameraPlane.GetComponent<MeshRenderer>().enabled = false;

        // release camera
        videoCameraPlane.GetComponent<VideoCamera>().webcamTexture.Stop();

        // display everything
        backgroundSpriteRenderer.enabled = true;
        characterBackgroundRenderer.enabled = true;
        leftCharacterRenderer.enabled = true;
        rightCharacterRenderer.enabled = true;
        centerCharacterRenderer.enabled = true;
    }
}
