/// <summary>
/// Collects the app's shared constants: server and file-server settings, minimum nickname and
/// password lengths, camera and trace sizes, the action and field names used in server messages,
/// scene names and analytics labels. serverUrl, ftpServer and tracksResourcesUrl are static
/// readonly, so their values are fixed when the class is first initialized and later changes to the
/// environment are not seen. All other members are compile-time constants, which C# copies into the
/// code that uses them.
/// </summary>
public static class Constants {
    public const string debugPassword = "DEBUG_PASSWORD";

    //URL
    // The three server addresses take the environment variable of the same name when it is set.
    public static readonly string serverUrl = System.Environment.GetEnvironmentVariable("serverUrl") ?? "https://game.example/api/actions";
    public static readonly string ftpServer = System.Environment.GetEnvironmentVariable("ftpServer") ?? "ftp://game.example";
    public const string ftpUser = "game_user";
    public const string ftpPass = "FTP_PASSWORD";
    public static readonly string tracksResourcesUrl = System.Environment.GetEnvironmentVariable("tracksResourcesUrl") ?? "http://game.example/track";
    public const string infoWebSite1Url = "";
    public const string infoWebSite2Url = "http://www.adventures.example";

    //MIN TAILLE
    public const int minSizeNickName = 3;
    /// <summary>
    /// The password minimum is 4 characters, one more than the 3 set for nicknames.
    /// </summary>
    public const int minSizePassword = 4;

    //PARAMETRE CAMERA
    public const float maxTraceAreaRadiusPixel = 30f;
    /// <summary>
    /// Together with the line above, these set the trace-area radius range at 20 to 30 pixels.
    /// </summary>
    public const float minTraceAreaRadiusPixel = 20f;
    public const float routeRadiusFactorCompareToTrace = 2f;
    public const float maxCameraZoom = 100f;
    public const float minCameraZoom = 1000f;

    //COLOR
    public const float hiddenColor = 235f;

    // REQUEST
    public const string post = "post";
    public const string checksum = "checksum";

    // SERVER CONNECTION
    public const string action = "action";
    /// <summary>
    /// savePlayer through getTrackScores are action names; Json.encodeRequest writes whatever
    /// action string it receives under the key held in action.
    /// </summary>
    public const string savePlayer = "savePlayer";
    public const string registerPlayer = "registerPlayer";
    public const string resetPassword = "resetPassword";
    public const string loginPlayer = "loginPlayer";
    public const string getPlayerSave = "getPlayerSave";
    public const string getTracks = "getTracks";
    public const string getTrackVersion = "getTrackVersion";
    public const string getPlayerValidationState = "getPlayerValidationState";
    public const string getTrackScores = "getTrackScores";

    /// <summary>
    /// Json.encodeRequest nests request parameters under this key, and Json.decodeResponse reads
    /// the reply's nested parameters object from it.
    /// </summary>
    public const string parameters = "parameters";
    /// <summary>
    /// Json.decodeResponse copies the reply's string under this key into ResponseData.status.
    /// </summary>
    public const string status = "status";
    public const string OK = "OK";
    public const string NOK = "NOK";
    /// <summary>
    /// Json.decodeResponse copies the reply's string under this key into ResponseData.error.
    /// </summary>
    public const string error = "error";
    public const string validationUrl = "validationUrl";
    public const string trackVersion = "trackVersion";
    public const string tracksSize = "tracksSize";
    public const string tracksID = "tracksID";
    public const string tracksName = "tracksName";
    public const string tracksVersion = "tracksVersion";
    public const string trackScores = "trackScores";
    public const string nickName = "nickName";
    public const string password = "password";
    public const string clearPassword = "clearPassword";
    public const string email = "email";
    public const string score = "score";
    public const string trackID = "trackID";
    public const string poiCurrent = "poiCurrent";
    public const string loadTrace = "loadTrace";
    public const string zoom = "zoom";
    public const string traceSize = "traceSize";
    public const string traceX = "traceX";
    public const string traceY = "traceY";
    public const string firstLaunch = "firstLaunch";
    public const string validated = "validated";
    public const string passwordReady = "passwordReady";
    public const string trackReady = "trackReady";
    /// <summary>
    /// The dialog constants hold shorter strings than their names: for example, dialogBefore is
    /// before and dialogFinished is finished.
    /// </summary>
    public const string dialogBefore = "before";
    public const string dialogAfterSuccess = "afterSuccess";
    public const string dialogAfterFailure = "afterFailure";
    public const string dialogAfterRetryFailure = "afterRetryFailure";
    public const string dialogFinished = "finished";
    public const string questionSkipped = "questionSkipped";

    //Scene names
    public const string MENU = "menu";
    public const string TRACK = "track";
    public const string PROFILE = "profile";
    public const string MAP = "map";
    public const string SCENE = "scene";
    public const string INTRO = "intro";
    public const string INFO = "info";

    //Analytics
    public const string sceneOpened = "Scene Opened";
    public const string sceneTrack = "Track";
    public const string scenePOI = "POI";
}
