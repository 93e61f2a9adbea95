/*
 * Runs the main menu scene. On start it labels the profile button and, when online with a track
 * chosen, asks the server through the HttpConnection component for the community score and the
 * track version; then it either opens the intro scene on a first launch or starts the music. Each
 * frame it follows one touch to hit-test 3D objects, pulses the profile button's tint while the
 * profile is incomplete, and refreshes an FPS label. Menu actions check track integrity, location,
 * track choice and profile state in a fixed order, then act at once or open a Message dialog whose
 * callback (a *Confirmed method) carries out the action. Tapping two hidden objects opens a
 * password prompt that cycles the Manager's debug modes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
using UnityEngine.Audio;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.iOS;
using System;

public class Menu : MonoBehaviour
{

    private MenuUI menuUI;
    private HttpConnection httpConnection;
    public GameObject message;
    /// <summary>
    /// (-1,-1) marks "no press recorded yet". Update hit-tests a released touch only when x is
    /// non-negative, so a release with no recorded Began is ignored.
    /// </summary>
    private Vector2 touchOrigin = -Vector2.one;
    /// <summary>
    /// Tint step per frame. coloration swings between 0 and 1, so one full sweep takes about 50
    /// frames (1 / 0.02), and colorationAmount holds the signed step for the current direction.
    /// </summary>
    private float colorationSpeed = 0.02f;
    private float colorationAmount;
    private float coloration;
    private GameObject plane;
    private GameObject debugTouch1;
    private GameObject debugTouch2;
    /// <summary>
    /// Consecutive hits on each debug object since the last reset. Both must reach
    /// debugTouchCountRequired at the same time to open the password prompt.
    /// </summary>
    private int debugTouchCount1;
    private int debugTouchCount2;
    private int debugTouchCountRequired = 3;
    private ParticleSystem scoreParticleSystem;

    void Awake() { 
        
        // All lookups are by name or by component on this object. Each named scene object must
        // exist, or the GetComponent call chained on a null Find result throws.
        httpConnection = this.GetComponent<HttpConnection>();

        scoreParticleSystem = GameObject.Find("ScoreParticleSystem").GetComponent<ParticleSystem>();

        plane = GameObject.Find("Plane");

        debugTouch1 = GameObject.Find("DebugTouch1");
        debugTouch2 = GameObject.Find("DebugTouch2");

        menuUI = GameObject.Find("MenuUI").GetComponent<MenuUI>();
        // The FPS label starts hidden. enableDebug turns it on for the debug modes.
        menuUI.fpsText.enabled = false;

    }

    // Use this for initialization
    private void Start()
    {

        debugTouchCount1 = 0;
        debugTouchCount2 = 0;

        String nickName = Player.instance.getNickName();
        // An empty stored nickname makes the button read "Profil" instead of being blank.
        if (nickName == string.Empty)
        {
            nickName = "Profil";
        }
        menuUI.profileButton.GetComponentInChildren<Text>().text = nickName;

        // Server calls happen only when the device is online and a track is chosen. When
        // checkScoreEvent is set, the score is fetched again; otherwise the cached
        // Manager.allScore is redrawn, and only when a score event exists (a target other than
        // -1).
        if (Manager.instance.checkInternetStatus() && Player.instance.isTrackReady()) {

            if (Manager.instance.checkScoreEvent)
            {
                this.getTrackScores();
            }
            else
            {
                if (Manager.instance.scoreEventData.score != -1)
                {
                    this.showUsersScoreProgression(Manager.instance.allScore);
                }
            }

            // The callback clears checkUpdateTrack after a reply that carries a version, so later
            // visits to the menu skip this request.
            if (Manager.instance.checkUpdateTrack)
            {
                this.getTrackVersion();
            }
        }

        // Offline, a score of -1 makes the community button show its question label with no
        // progress bar.
        if (!Manager.instance.checkInternetStatus())
        {
            this.showUsersScoreProgression(-1);
        }

        // On a first launch control moves straight to the intro scene, and the music is not
        // started here.
        if (Player.instance.isFirstLaunch())
        {
            SceneManager.LoadScene("intro");
        }
        else
        {
            Manager.instance.startMusic();
        }

    }

    void LateUpdate()
    {
        // Polled once per frame, as the key-down flag is. The tag check stops a second quit dialog
        // from stacking on one already open.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            GameObject[] messages = GameObject.FindGameObjectsWithTag("Message");
            if(messages.Length == 0)
            {
                // Choosing OK runs quitApplicationConfirmed. Cancel only closes the dialog.
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("Voulez-vous fermer l'application?", "OK", "Annuler", this.quitApplicationConfirmed);
            }
        }
    }

    public void quitApplicationConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok)
        {
            Application.Quit();
        }
    }

    // Update is called once per frame
    void Update()
    {

        //////////
        //TOUCH //
        //////////
        if (Input.touchCount > 0)
        {
            // Only the first touch is followed, so multi-finger input is tracked through finger 0
            // alone.
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Began)
            {
                //...save start position
                touchOrigin = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended && touchOrigin.x >= 0)
            {
                // The stored press position is hit-tested, not the release point. A drag counts
                // where it began, and the Vector2 becomes a Vector3 with z = 0.
                this.CheckTouch(touchOrigin);
            }
        }


        ///////////////
        // LEVEL BAR //
        ///////////////
        if (!Player.instance.isFilled())
        {
            // Ping-pong between 0 and 1. The first frame starts at 0, so the step becomes +0.02.
            // After about 50 frames coloration reaches 1 and the step flips to -0.02. The >= and
            // <= tests also catch float overshoot. The tint runs from white (c=0) to red (1, 0, 0)
            // at c=1.
            if (coloration >= 1)
            {
                colorationAmount = -colorationSpeed;
            }
            else if (coloration <= 0)
            {
                colorationAmount = colorationSpeed;
            }
            coloration += colorationAmount;
            UIUtility.changeButtonColoration(menuUI.profileButton, new Color(1f, 1f - coloration, 1f - coloration));
        }


        /////////
        // FPS //
        /////////
        menuUI.fpsText.text = string.Format("FPS {0}", (int)(1f / Time.smoothDeltaTime));

    }


    ///////////////////////
    // CHECK TOUCH ZONES //
    ///////////////////////
    void CheckTouch(Vector3 pos)
    {
        // Casting from Camera.main means the debug objects need colliders to be hit.
        Ray ray = Camera.main.ScreenPointToRay(pos); 

        RaycastHit hitObject;
        // A tap that hits nothing leaves both counters as they were. Only a hit on some other
        // collider resets them.
        if (Physics.Raycast(ray, out hitObject))
        {
            if (hitObject.transform.gameObject == debugTouch1)
            {
                debugTouchCount1++;
            }
            else if (hitObject.transform.gameObject == debugTouch2)
            {
                debugTouchCount2++;
            }
            else
            {
                debugTouchCount1 = 0;
                debugTouchCount2 = 0;
            }

            // Example: three taps on DebugTouch1, then three on DebugTouch2, give 3 and 3 and open
            // the prompt. A fourth tap on DebugTouch1 first makes it 4, and equality then cannot
            // hold until a tap on another object resets both.
            if (debugTouchCount1 == debugTouchCountRequired && debugTouchCount2 == debugTouchCountRequired)
            {
                debugTouchCount1 = 0;
                debugTouchCount2 = 0;

                // Only shows the password canvas. checkDebugPassword checks the entry and hides
                // the canvas again.
                menuUI.debugPasswordCanvas.enabled = true;
            }
        }
    }


    ///////////////////
    // TRACK SCORES  //
    ///////////////////
    void getTrackScores()
    {
        // A target of -1 means there is no score event, and no request is sent.
        if (Manager.instance.scoreEventData.score != -1)
        {
            Dictionary<string, string> data = new Dictionary<string, string>();
            data.Add("nickName", "admin");
            data.Add("trackID", Player.instance.getTrackID());

            // The coroutine runs on the HttpConnection component. The delegate runs when the reply
            // arrives, which can be frames after Start has returned.
            httpConnection.StartCoroutine(httpConnection.getTrackScores(data, delegate (ResponseData responseData) {

                if (responseData.status == "OK")
                {
                    string score;
                    // TryGetValue leaves score null when the key is missing, and such a reply is
                    // then ignored.
                    responseData.parameters.TryGetValue("trackScores", out score);
                    if (score != null)
                    {
                        int allScore = int.Parse(score);
                        Manager.instance.allScore = allScore;
                        showUsersScoreProgression(allScore);

                        // Reaching or passing the target sets scoreEventReached, which
                        // usersScoreProgressionInfo reads later, and jumps straight to the info
                        // scene.
                        if(allScore >= Manager.instance.scoreEventData.score)
                        {
                            Manager.instance.scoreEventReached = true;
                            SceneManager.LoadScene("info");
                        }
                    }
                }
                else if (responseData.status == "NOK")
                {
                    string messageText = string.Format("Erreur\n{0}", responseData.error);
                    GameObject newMessage = Instantiate(message);
                    newMessage.GetComponent<Message>().setMessage(messageText, "OK");
                }
            }));
        }
    }

    /// <summary>
    /// Draws the community score bar. -1 means the score is unknown and shows only the labelled
    /// button.
    /// </summary>
    void showUsersScoreProgression(int score)
    {
        if (score != -1)
        {
            scoreParticleSystem.Play();

            menuUI.usersScoreProgressionButton.GetComponentInChildren<Text>().text = string.Format("Score de la communaute: {0}", score);
            
            // GetComponentsInChildren includes the image itself at index 0, so index 1 is the
            // first child RectTransform: the fill bar that gets scaled.
            RectTransform rectTransformChild = menuUI.usersScoreProgressionImage.GetComponentsInChildren<RectTransform>()[1];

            // Example: score 750 against a target of 1000 gives 0.75. The clamp keeps the ratio in
            // [0, 1], so a score past the target draws a full bar and never a negative one.
            float scoreRatio = (float)score / Manager.instance.scoreEventData.score;
            scoreRatio = Math.Min(Math.Max(scoreRatio, 0f), 1f);

            float localPositionX;
            // GetComponentInChildren finds the image's own RectTransform first, so this is the
            // outer frame's rect.
            Rect imageParentRect = menuUI.usersScoreProgressionImage.GetComponentInChildren<RectTransform>().rect;
            // Example: frame width 400, bar width 400, ratio 0.75 gives -200 + 0.75 × 200 = -50 as
            // the bar's local x.
            localPositionX = -imageParentRect.width / 2 + scoreRatio * (rectTransformChild.rect.width / 2);

            rectTransformChild.localScale = new Vector3(scoreRatio, 1, 1);
            rectTransformChild.localPosition = new Vector3(localPositionX, 0, 0);

            // Reveals the button, the frame and the fill image, in that order.
            UIUtility.showButton(menuUI.usersScoreProgressionButton, Color.black);
            UIUtility.showImage(menuUI.usersScoreProgressionImage);
            UIUtility.showImage(menuUI.usersScoreProgressionImage.transform.GetChild(0).GetComponentInChildren<Image>());
        }
        else
        {
            menuUI.usersScoreProgressionButton.GetComponentInChildren<Text>().text = "Score de la communaute?";
            UIUtility.showButton(menuUI.usersScoreProgressionButton, Color.black);
        }
    }


    ///////////////////
    // TRACK VERSION //
    ///////////////////
    void getTrackVersion()
    {
        // Unlike getTrackScores there is no score-event guard, so the version is always requested
        // when Start calls this.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("nickName", "admin");
        data.Add("trackID", Player.instance.getTrackID());

        httpConnection.StartCoroutine(httpConnection.getTrackVersion(data, delegate (ResponseData responseData) {

            if (responseData.status == "OK")
            {
                string trackVersion;
                responseData.parameters.TryGetValue("trackVersion", out trackVersion);
                if (trackVersion != null)
                {
                    // A plain string comparison, so any mismatch, not only a newer version, opens
                    // the update prompt.
                    if(trackVersion != Player.instance.getTrackVersion())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Une mise-à-jour de votre parcours est disponible. Voulez-vous la télécharger?", "OK", "Annuler", this.updateTrackConfirmed);
                    }

                    // Cleared whether or not the versions match, but only when the reply carried a
                    // version. An error or a missing key leaves the flag set, so the next Start
                    // asks again.
                    Manager.instance.checkUpdateTrack = false;
                }
            }
            else if (responseData.status == "NOK")
            {
                string messageText = string.Format("Erreur\n{0}", responseData.error);
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage(messageText, "OK");
            }
        }));
    }

    /// <summary>
    /// OK marks the track for update and opens the track scene.
    /// </summary>
    public void updateTrackConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok)
        {
            Manager.instance.needToUpdateTrack = true;
            SceneManager.LoadScene("track");
        }
    }

    ///////////////////
    // MENU ACTIONS  //
    ///////////////////
    public void newGame()
    {

        // Checks run in order: track hash, location service, chosen track, then existing progress
        // and profile state. The first failing check shows its dialog and stops.
        if (!Manager.instance.trackHashValidated)
        {
            GameObject newMessage = Instantiate(message);
            newMessage.GetComponent<Message>().setMessage("Désolé, le parcours a été édité sans autorisation. La clé ne correspond pas.", "OK");
        }
        else
        {
            if (!Manager.instance.locationServiceReady)
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("La localisation GPS n'est pas active. Veillez l'activer afin d'utiliser cette application.", "OK");
            }
            else if (!Player.instance.isTrackReady())
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("Vous devez choisir un parcours avant de commencer l'aventure.", "OK");
            }
            else
            {
                // A non-zero current POI means local progress exists, so each prompt also warns
                // that it will be overwritten.
                if (Player.instance.getPoiCurrent() != 0)
                {
                    if(!Player.instance.isFilled())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Sans profil, il n'est pas possible de sauvegarder la partie en ligne.\nAttention, cela va écraser vos données locales.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else if (!Player.instance.isValidated())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Sans profil validé, il n'est pas possible de sauvegarder la partie en ligne.\nAttention, cela va écraser vos données locales.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else if (!Player.instance.isPasswordReady())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Mot-de-passe non-validé\nAttention, cela va écraser vos données locales.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Attention, cela va écraser vos données locales.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                }
                else
                {
                    // No local progress. With a filled, validated profile whose password is ready,
                    // the game starts without a dialog through a direct call to newGameConfirmed
                    // with ok true.
                    if (!Player.instance.isFilled())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Sans profil, il n'est pas possible de sauvegarder la partie en ligne.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else if (!Player.instance.isValidated())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Sans profil validé, il n'est pas possible de sauvegarder la partie en ligne.\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else if(!Player.instance.isPasswordReady())
                    {
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage("Mot-de-passe non-validé\nCommencez une nouvelle partie?", "OK", "Annuler", this.newGameConfirmed);
                    }
                    else
                    {
                        this.newGameConfirmed(this, new MessageHandlerArgs(true));
                    }
                }
            }
        }
    }

    /// <summary>
    /// OK resets the POI, score, trace counter and trace data before the intro scene starts the
    /// game.
    /// </summary>
    public void newGameConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok)
        {
            Player.instance.setPoiCurrent(0);
            Player.instance.setScore(0);
            Player.instance.setLoadTrace(0);
            Player.instance.setTraceData(null);
            SceneManager.LoadScene("intro");
        }
    }

    public void continueGame()
    {
        // In the admin debug mode the POI input field sets the current POI before any check, so
        // the change stays even if a check then fails. Example: with 12 POIs, 99 becomes 12 and -3
        // becomes 0. Text that is not a number leaves the POI unchanged.
        if(Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN)
        {
            int poi = 0;
            if (int.TryParse(menuUI.poiInputField.text, out poi))
            {
                poi = Math.Max(Math.Min(poi, Manager.instance.poiDataArray.Length), 0);
                Player.instance.setPoiCurrent(poi);
            }
        }
        
        if (!Manager.instance.trackHashValidated)
        {
            GameObject newMessage = Instantiate(message);
            newMessage.GetComponent<Message>().setMessage("Désolé, le parcours a été édité sans autorisation. La clé ne correspond pas.", "OK");
        }
        else
        {
            if (!Manager.instance.locationServiceReady)
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("La localisation GPS n'est pas active. Veillez l'activer afin d'utiliser cette application.", "OK");
            }
            else if (Player.instance.getPoiCurrent() == 0)
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("Pas de partie enregistrée en local. Si vous avez déjà réalisé une progression sur un parcours avec un profil, vous pouvez télécharger cet avancement dans le menu 'parcours'.", "OK");
            }
            else if (!Player.instance.isTrackReady())
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("Vous devez choisir un parcours avant de commencer l'aventure.", "OK");
            }
            else
            {
                // The same profile chain as newGame. A fully set-up profile continues without a
                // dialog.
                if (!Player.instance.isFilled())
                {
                    GameObject newMessage = Instantiate(message);
                    newMessage.GetComponent<Message>().setMessage("Sans profil, il n'est pas possible de sauvegarder la partie en ligne.\nContinuer la partie?", "OK", "Annuler", this.continueGameConfirmed);
                }
                else if (!Player.instance.isValidated())
                {
                    GameObject newMessage = Instantiate(message);
                    newMessage.GetComponent<Message>().setMessage("Sans profil validé, il n'est pas possible de sauvegarder la partie en ligne.\nContinuer la partie?", "OK", "Annuler", this.continueGameConfirmed);
                }
                else if (!Player.instance.isPasswordReady())
                {
                    GameObject newMessage = Instantiate(message);
                    newMessage.GetComponent<Message>().setMessage("Mot-de-passe non-validé\nContinuer la partie?", "OK", "Annuler", this.continueGameConfirmed);
                }
                else
                {
                    this.continueGameConfirmed(this, new MessageHandlerArgs(true));
                }
            }
        }
    }

    public void continueGameConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok)
        {
            // Needs a LoadingScene component on this object. It loads the map scene asynchronously
            // in a coroutine run by this behaviour.
            StartCoroutine(this.GetComponent<LoadingScene>().LoadAsync("map"));
        }
    }

    public void usersScoreProgressionInfo()
    {

        // Once the event is reached, setting checkScoreEvent makes the next menu Start fetch the
        // score again.
        if (Manager.instance.scoreEventReached) {
            Manager.instance.checkScoreEvent = true;
            SceneManager.LoadScene("info");
        } else {

            String messageString = string.Format("Requiert une connexion internet.\n\nSi le score de tous les joueurs qui ont sauvegardé leur progression en ligne dépasse {0}, quelque chose pourrait bien se passer...", Manager.instance.scoreEventData.score);

            GameObject newMessage = Instantiate(message);
            newMessage.GetComponent<Message>().setMessage(messageString, "OK");
        }
    }

    public void openProfile()
    {
        SceneManager.LoadScene("profile");
    }

    public void openTrack()
    {
        SceneManager.LoadScene("track");
    }

    public void showIntro()
    {
        // Setting the first-launch flag lets the intro run as it does on a first start.
        Player.instance.setFirstLaunch(true);
        SceneManager.LoadScene("intro");
    }

    public void openInfo()
    {
        SceneManager.LoadScene("info");
    }

    public void save()
    {
        // Saving online needs a validated profile and a ready password. Each missing piece gets
        // its own message.
        if (Player.instance.isValidated())
        {
            if (!Player.instance.isPasswordReady())
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage("Le mot-de-passe de votre profil n'a pas été validé. Veuillez en entrer un nouveau.", "OK");
            }
            else
            {
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage(string.Format("Voulez-vous sauvegarder en ligne la progression de votre parcours '{0}'?", Manager.instance.trackData.name), "OK", "Annuler", this.saveConfirmed);
            }
        }
        else
        {
            string messageText = "Aucun profil détecté. Pour sauvegarder votre progression en ligne, veuillez d'abord vous connecter avec un profil.";
            GameObject newMessage = Instantiate(message);
            newMessage.GetComponent<Message>().setMessage(messageText, "OK");
        }
    }

    public void saveConfirmed(object sender, MessageHandlerArgs e)
    {
        if (e.ok)
        {
            // A null trace means there is no game to upload, and only a message is shown.
            TraceData traceData = Player.instance.getTraceData();
            if (traceData != null)
            {
                // The upload carries the credentials, score, track, current POI and trace. The
                // coordinate lists are joined into single strings by StringUtility.concat.
                Dictionary<string, string> data = new Dictionary<string, string>() {
                    {"nickName", Player.instance.getNickName()},
                    {"password", Player.instance.getPassword()},
                    {"score", Player.instance.getScore().ToString()},
                    {"trackID", Player.instance.getTrackID()},
                    {"poiCurrent", Player.instance.getPoiCurrent().ToString()},
                };
                data.Add("traceSize", traceData.size.ToString());
                data.Add("traceX", StringUtility.concat(traceData.xList));
                data.Add("traceY", StringUtility.concat(traceData.yList));

                httpConnection.StartCoroutine(httpConnection.savePlayer(data, delegate (ResponseData responseData)
                {
                    if (responseData.status == "OK")
                    {
                        string score;
                        responseData.parameters.TryGetValue("trackScores", out score);
                        // The score bar is redrawn only when a score event exists, but the success
                        // message appears either way.
                        if (score != null && Manager.instance.scoreEventData.score != -1)
                        {
                            int allScore = int.Parse(score);
                            Manager.instance.allScore = allScore;
                            showUsersScoreProgression(allScore);
                        }

                        string messageText = string.Format("Progression sauvegardée.");
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage(messageText, "OK");
                    }
                    else if (responseData.status == "NOK")
                    {
                        string messageText = string.Format("Erreur\n{0}", responseData.error);
                        GameObject newMessage = Instantiate(message);
                        newMessage.GetComponent<Message>().setMessage(messageText, "OK");
                    }
                }));
            }
            else
            {
                string messageText = "Aucune partie à sauvegarder en ligne.";
                GameObject newMessage = Instantiate(message);
                newMessage.GetComponent<Message>().setMessage(messageText, "OK");
            }
        }
    }

    public void checkDebugPassword()
    {
        // The entry is compared with a fixed string. The canvas is hidden after any entry, so a
        // wrong one just closes it.
        if(menuUI.debugPasswordInputField.text == "DEBUG_PASSWORD_PLACEHOLDER")
        {
            this.enableDebug(true);
        }
        menuUI.debugPasswordCanvas.enabled = false;
    }

    /// <summary>
    /// With switchMode true the mode advances through Manager: from NOT_IN_DEBUG to manual
    /// navigation, from MANUAL_NAVIGATION to full debug, and from any other mode debug is turned
    /// off. With false only the UI is redrawn for the current mode.
    /// </summary>
    public void enableDebug(bool switchMode)
    {
        if (switchMode)
        {
            if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.NOT_IN_DEBUG)
            {
                Manager.instance.setManualNavigationDebugMode();
            }
            else if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.MANUAL_NAVIGATION)
            {
                Manager.instance.setFullDebugMode();
            }
            else
            {
                Manager.instance.disableDebugMode();
            }
        }

        if (Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.DEBUG_ADMIN) {
            // Admin mode shows the POI field filled with the current POI, which continueGame reads
            // back.
            UIUtility.showInputField(menuUI.poiInputField, new Color(0f, 0f, 0f, 0.5f), Color.black);
            menuUI.poiInputField.text = Player.instance.getPoiCurrent().ToString();
            menuUI.fpsText.enabled = true;
            menuUI.poiControlCanvas.enabled = true;
            menuUI.switchDebugModeButton.GetComponentInChildren<Text>().text = "full";
        }
        else if(Manager.instance.debugMode == Manager.DEBUG_MODE_TYPE.MANUAL_NAVIGATION)
        {
            // Manual navigation keeps the FPS label and POI controls but hides the input field.
            UIUtility.hideInputField(menuUI.poiInputField);
            menuUI.fpsText.enabled = true;
            menuUI.poiControlCanvas.enabled = true;
            menuUI.switchDebugModeButton.GetComponentInChildren<Text>().text = "manual nav";
        }
        else
        {
            // In the remaining modes the debug UI is hidden. The switch button's label is left as
            // it was.
            menuUI.fpsText.enabled = false;
            menuUI.poiControlCanvas.enabled = false;
        }
    }

}
