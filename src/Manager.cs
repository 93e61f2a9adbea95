using System.Collections;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Lives on the first scene's object and is kept across scene loads. Holds the downloaded track,
/// the debug mode and the session flags, starts the location service and then opens the menu.
/// </summary>
public class Manager : MonoBehaviour {

    public class DEBUG_MODE_TYPE {
        public const int NOT_IN_DEBUG = 0;
        public const int MANUAL_NAVIGATION = 1;
        public const int DEBUG_ADMIN = 2;
    }

    public static Manager instance;

    public Json json;
    public int debugMode = DEBUG_MODE_TYPE.NOT_IN_DEBUG;
    public bool locationServiceReady;
    public bool trackHashValidated;
    public TrackData trackData;
    public ScoreEventData scoreEventData;
    public RouteData routeData;
    public POIData[] poiDataArray;
    public int allScore;
    public bool checkScoreEvent = true;
    public bool scoreEventReached;
    public bool checkUpdateTrack = true;
    public bool needToUpdateTrack;

    private AudioSource musicAudioSource;

    void Awake() {
        if (instance != null && instance != this) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        json = new Json();
        musicAudioSource = GetComponent<AudioSource>();
        loadTrack();
    }

    IEnumerator Start() {
        yield return StartCoroutine(GetComponent<LocationService>().Begin());
        SceneManager.LoadScene("menu");
    }

    /// <summary>
    /// Reads the downloaded track, if any, and checks it against its key. Without a track, the
    /// data is empty and there is nothing to refuse.
    /// </summary>
    public void loadTrack() {
        trackData = new TrackData();
        scoreEventData = new ScoreEventData();
        scoreEventData.score = -1;
        scoreEventReached = false;
        routeData = new RouteData();
        poiDataArray = new POIData[0];
        trackHashValidated = true;

        string trackPath = Application.persistentDataPath + "/Track/track.json";
        if (!Player.instance.isTrackReady() || !File.Exists(trackPath)) {
            return;
        }

        string text = File.ReadAllText(trackPath);
        string keyPath = Application.persistentDataPath + "/Track/track.key";
        string key = File.Exists(keyPath) ? File.ReadAllText(keyPath).Trim() : string.Empty;
        trackHashValidated = key == StringUtility.encodeHash(CipherUtility.GetMd5Hash(MD5.Create(), text));

        JSONObject obj = new JSONObject(text);
        trackData = json.getTrackData(obj);
        // A track without a score event leaves its section empty.
        if (obj.list[1].HasField("score")) {
            scoreEventData = json.getScoreEventData(obj);
        }
        routeData = json.getRouteData(obj);
        poiDataArray = json.getPOIDataArray(obj);
    }

    public bool checkInternetStatus() {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    public void setManualNavigationDebugMode() {
        debugMode = DEBUG_MODE_TYPE.MANUAL_NAVIGATION;
    }

    public void setFullDebugMode() {
        debugMode = DEBUG_MODE_TYPE.DEBUG_ADMIN;
    }

    public void disableDebugMode() {
        debugMode = DEBUG_MODE_TYPE.NOT_IN_DEBUG;
    }

    public void startMusic() {
        if (!musicAudioSource.isPlaying) {
            musicAudioSource.Play();
        }
    }

    public void stopMusic() {
        musicAudioSource.Stop();
    }

    public bool isEndOfTrack() {
        return Player.instance.getPoiCurrent() >= poiDataArray.Length;
    }

    public bool isStartOfTrack() {
        return Player.instance.getPoiCurrent() == 0;
    }

    /// <summary>
    /// A point whose linkedId names another point starts straight after that one, without the map.
    /// </summary>
    public bool isCurrentPOILinkedToAnother(int poi) {
        return poi >= 0 && poi < poiDataArray.Length && !string.IsNullOrEmpty(poiDataArray[poi].general.linkedId);
    }
}
