/*
 * Drives the track screen: on start it either downloads the update of the current track, when
 * Manager has flagged one, or asks the server for the track list and makes one button per track. A
 * track button opens a confirmation message whose callback, downloadTrackConfirmed, downloads the
 * zip for the ID kept in selectedTrackID. A successful download records the track in Player,
 * reloads it through Manager and takes its version from the loaded data. Fetching the online save
 * follows the same message-then-callback path and overwrites score, current point and trace in
 * Player.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Track screen controller: lists the server's tracks, downloads the chosen one (or the update of
/// the current one) and fetches the progression saved online.
/// </summary>
public class Track : MonoBehaviour {

    private TrackUI trackUI;
    private HttpConnection httpConnection;
    public GameObject message;
    public GameObject trackButton;

    /// <summary>
    /// Set when a track button is clicked and read when the confirmation closes; a second click
    /// before confirming replaces it.
    /// </summary>
    private string selectedTrackID;

    void Awake() {
        httpConnection = this.GetComponent<HttpConnection>();
        trackUI = GameObject.Find("TrackUI").GetComponent<TrackUI>();
    }

    void Start() {
        showTrackSelected();

        if (Manager.instance.needToUpdateTrack) {
            // Cleared before the download starts, so coming back to this screen later lists the
            // tracks instead of downloading again.
            Manager.instance.needToUpdateTrack = false;
            // The update reuses the stored track ID; its progress is kept because downloadTrack
            // resets only when the ID changes.
            downloadTrack(Player.instance.getTrackID(), "Parcours mis à jour.");
        } else {
            getTracks();
        }
    }

    private void showTrackSelected() {
        if (Player.instance.isTrackReady()) {
            trackUI.trackSelectedText.text = "Parcours sélectionné : " + Manager.instance.trackData.name;
        } else {
            trackUI.trackSelectedText.text = "Aucun parcours sélectionné.";
        }
    }

    private void showMessage(string text) {
        GameObject newMessage = Instantiate(message);
        newMessage.GetComponent<Message>().setMessage(text, "OK");
    }

    void getTracks() {
        if (!Manager.instance.checkInternetStatus()) {
            showMessage("La gestion de parcours nécessite une connection à internet afin de télécharger toutes les ressources associées.");
            // Without a connection no request is made and the list stays empty.
            return;
        }

        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("nickName", "admin");

        httpConnection.StartCoroutine(httpConnection.getTracks(data, delegate (ResponseData responseData) {
            if (responseData.status == "OK") {
                // tracksSize is the number of entries in the two concatenated lists; with a size
                // of 3, three buttons are made in server order.
                int size = int.Parse(responseData.parameters["tracksSize"]);
                List<string> ids = StringUtility.deConcat(responseData.parameters["tracksID"], size);
                List<string> names = StringUtility.deConcat(responseData.parameters["tracksName"], size);

                for (int i = 0; i < size; i++) {
                    // Locals declared inside the loop give each listener its own ID and name;
                    // capturing i instead would leave every listener with the value i has after
                    // the loop.
                    string id = ids[i], name = names[i];
                    GameObject newButton = Instantiate(trackButton);
                    newButton.transform.SetParent(trackUI.trackSelectionContent.transform);
                    newButton.GetComponentInChildren<Text>().text = name;
                    newButton.GetComponent<Button>().onClick.AddListener(() => trackButtonClicked(id, name));
                }
            } else if (responseData.status == "NOK") {
                showMessage(string.Format("Erreur\n{0}", responseData.error));
            }
        }));
    }

    /// <summary>
    /// Asks the confirmation that matches what the player would lose: the same track again, the
    /// progress on another track, or only the time of a download.
    /// </summary>
    public void trackButtonClicked(string id, string name) {
        trackUI.buttonAudioSource.Play();
        selectedTrackID = id;

        string text;
        // The same-track test comes first: re-downloading the current track with progress gets the
        // re-download text, not the warning about losing progress.
        if (Player.instance.isTrackReady() && Player.instance.getTrackID() == id) {
            text = "Ce parcours est déjà téléchargé. Voulez-vous vraiment le re-télécharger?\n Remarque: le processus est assez long...";
        } else if (Player.instance.isTrackReady() && Player.instance.getPoiCurrent() != 0) {
            text = "Attention, vous allez perdre votre progression actuelle locale si vous changez de parcours. Voulez-vous le faire?\n Remarque: le processus est assez long...";
        } else {
            text = "Le téléchargement de parcours est assez long et requiert une bonne connexion. Voulez-vous le faire maintenant?";
        }
        GameObject newMessage = Instantiate(message);
        // The message calls downloadTrackConfirmed with the player's choice; selectedTrackID
        // carries the ID to it.
        newMessage.GetComponent<Message>().setMessage(text, "OK", "Annuler", this.downloadTrackConfirmed);
    }

    public void downloadTrackConfirmed(object sender, MessageHandlerArgs e) {
        if (e.ok) {
            downloadTrack(selectedTrackID, "Parcours prêt!");
        }
    }

    void downloadTrack(string id, string doneText) {
        trackUI.downloadTrackCanvas.enabled = true;
        string url = Constants.tracksResourcesUrl + "/" + id + "/Track.zip";

        httpConnection.StartCoroutine(httpConnection.downloadZip(url, delegate (ResponseData responseData) {
            // The waiting canvas is hidden for every reply before the status is checked.
            trackUI.downloadTrackCanvas.enabled = false;
            if (responseData.status == "OK") {
                // Another track starts from its beginning.
                if (Player.instance.getTrackID() != id) {
                    Player.instance.resetPlayerSave();
                }
                Player.instance.setTrackID(id);
                Player.instance.setTrackReady(1);
                // Must follow setTrackReady(1), because loadTrack leaves the data empty unless a
                // track is marked ready; the version is then read from the freshly loaded data.
                Manager.instance.loadTrack();
                Player.instance.setTrackVersion(Manager.instance.trackData.version);
                Manager.instance.checkScoreEvent = true;
                showTrackSelected();
                showMessage(doneText);
            } else if (responseData.status == "NOK") {
                showMessage(string.Format("Erreur\n{0}", responseData.error));
            }
        }));
    }

    public void downloadTrackProgress() {
        // Checks run in this order, so a player without a validated profile is told to log in even
        // when no track is chosen.
        if (!Player.instance.isValidated()) {
            showMessage("Aucun profil détecté. Pour charger votre progression sauvegardée en ligne, veuillez d'abord vous connecter avec un profil.");
        } else if (!Player.instance.isTrackReady()) {
            showMessage("Vous devez choisir un parcours avant de commencer l'aventure.");
        } else {
            GameObject newMessage = Instantiate(message);
            newMessage.GetComponent<Message>().setMessage(string.Format("Voulez-vous télécharger la sauvegarde de votre progression en ligne du parcours '{0}'? Cela va écraser vos progressions locales.", Manager.instance.trackData.name), "OK", "Annuler", this.downloadTrackProgressConfirmed);
        }
    }

    public void downloadTrackProgressConfirmed(object sender, MessageHandlerArgs e) {
        if (e.ok) {
            Dictionary<string, string> data = new Dictionary<string, string>() {
                {"nickName", Player.instance.getNickName()},
                {"password", Player.instance.getPassword()},
                {"trackID", Player.instance.getTrackID()},
            };

            httpConnection.StartCoroutine(httpConnection.getPlayerSave(data, delegate (ResponseData responseData) {
                if (responseData.status == "OK") {
                    TraceData traceData = new TraceData();
                    traceData.size = int.Parse(responseData.parameters["traceSize"]);
                    // With a trace size of 0 the lists are not parsed and an empty trace is saved.
                    if (traceData.size > 0) {
                        traceData.xList = StringUtility.deConcatFloat(responseData.parameters["traceX"], traceData.size);
                        traceData.yList = StringUtility.deConcatFloat(responseData.parameters["traceY"], traceData.size);
                    }
                    Player.instance.setScore(int.Parse(responseData.parameters["score"]));
                    Player.instance.setPoiCurrent(int.Parse(responseData.parameters["poiCurrent"]));
                    // These writes replace the local progress outright; nothing is merged with it.
                    Player.instance.setTraceData(traceData);
                    // The map rebuilds its fog from this trace on the next visit.
                    Player.instance.setLoadTrace(2);
                    showMessage("Données du parcours téléchargées. Vous pouvez continuez votre partie.");
                } else if (responseData.status == "NOK") {
                    showMessage(string.Format("Erreur\n{0}", responseData.error));
                }
            }));
        }
    }

    public void openMenu() {
        SceneManager.LoadScene("menu");
    }
}
