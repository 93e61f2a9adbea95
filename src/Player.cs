/*
 * Keeps the player's profile and progress in PlayerPrefs through one shared instance, so values
 * survive restarts and every scene reads the same data. Each getter supplies a default when its
 * key was never written, and flags are stored as ints where only 1 counts as true. The trace is
 * spread over three keys, a size and two concatenated float lists, which getTraceData and
 * setTraceData read and write together. resetPlayerSave clears progress but keeps the profile and
 * the chosen track.
 */
using UnityEngine;

/// <summary>
/// The player's profile and progress, kept in PlayerPrefs under the key names of Constants. The
/// password is stored encoded with StringUtility.
/// </summary>
public class Player {

    /// <summary>
    /// The private constructor below keeps this the only instance.
    /// </summary>
    public static readonly Player instance = new Player();

    private Player() { }

    public string getNickName() {
        return PlayerPrefs.GetString(Constants.nickName, string.Empty);
    }

    public void setNickName(string nickName) {
        PlayerPrefs.SetString(Constants.nickName, nickName);
    }

    public string getPassword() {
        // Without this check decode would run on an empty default; a missing key gives an empty
        // password directly.
        if (!PlayerPrefs.HasKey(Constants.password)) {
            return string.Empty;
        }
        return StringUtility.decode(PlayerPrefs.GetString(Constants.password));
    }

    public void setPassword(string password) {
        PlayerPrefs.SetString(Constants.password, StringUtility.encode(password));
    }

    public string getEmail() {
        return PlayerPrefs.GetString(Constants.email, string.Empty);
    }

    public void setEmail(string email) {
        PlayerPrefs.SetString(Constants.email, email);
    }

    /// <summary>
    /// A profile is filled once a nickname and an email are known.
    /// </summary>
    public bool isFilled() {
        return getNickName() != string.Empty && getEmail() != string.Empty;
    }

    public bool isValidated() {
        return PlayerPrefs.GetInt(Constants.validated, 0) == 1;
    }

    /// <summary>
    /// Only 1 reads back as validated: setValidated(2) makes isValidated return false.
    /// </summary>
    public void setValidated(int validated) {
        PlayerPrefs.SetInt(Constants.validated, validated);
    }

    public bool isPasswordReady() {
        // Defaults to 1, so this is true until setPasswordReady stores another value, unlike
        // validated and trackReady, which default to 0.
        return PlayerPrefs.GetInt(Constants.passwordReady, 1) == 1;
    }

    public void setPasswordReady(int passwordReady) {
        PlayerPrefs.SetInt(Constants.passwordReady, passwordReady);
    }

    public bool isFirstLaunch() {
        return PlayerPrefs.GetInt(Constants.firstLaunch, 1) == 1;
    }

    public void setFirstLaunch(bool firstLaunch) {
        PlayerPrefs.SetInt(Constants.firstLaunch, firstLaunch ? 1 : 0);
    }

    public bool isTrackReady() {
        return PlayerPrefs.GetInt(Constants.trackReady, 0) == 1;
    }

    public void setTrackReady(int trackReady) {
        PlayerPrefs.SetInt(Constants.trackReady, trackReady);
    }

    public string getTrackID() {
        return PlayerPrefs.GetString(Constants.trackID, string.Empty);
    }

    public void setTrackID(string trackID) {
        PlayerPrefs.SetString(Constants.trackID, trackID);
    }

    public string getTrackVersion() {
        return PlayerPrefs.GetString(Constants.trackVersion, string.Empty);
    }

    public void setTrackVersion(string trackVersion) {
        PlayerPrefs.SetString(Constants.trackVersion, trackVersion);
    }

    public int getPoiCurrent() {
        // Zero when never saved, which Manager.isStartOfTrack treats as the start of the track.
        return PlayerPrefs.GetInt(Constants.poiCurrent, 0);
    }

    public void setPoiCurrent(int poiCurrent) {
        PlayerPrefs.SetInt(Constants.poiCurrent, poiCurrent);
    }

    public int getScore() {
        return PlayerPrefs.GetInt(Constants.score, 0);
    }

    public void setScore(int score) {
        PlayerPrefs.SetInt(Constants.score, score);
    }

    public int getLoadTrace() {
        return PlayerPrefs.GetInt(Constants.loadTrace, 0);
    }

    public void setLoadTrace(int loadTrace) {
        PlayerPrefs.SetInt(Constants.loadTrace, loadTrace);
    }

    public float getZoom() {
        return PlayerPrefs.GetFloat(Constants.zoom, 0f);
    }

    public void setZoom(float zoom) {
        PlayerPrefs.SetFloat(Constants.zoom, zoom);
    }

    /// <summary>
    /// Null before any track was downloaded; after setTraceData(null) an empty trace.
    /// </summary>
    public TraceData getTraceData() {
        // Only the size key decides whether a trace exists; the X and Y keys are read only when
        // the size is above zero.
        if (!PlayerPrefs.HasKey(Constants.traceSize)) {
            return null;
        }
        TraceData traceData = new TraceData();
        traceData.size = PlayerPrefs.GetInt(Constants.traceSize);
        if (traceData.size > 0) {
            // The size tells deConcatFloat how many values to take from the stored string.
            traceData.xList = StringUtility.deConcatFloat(PlayerPrefs.GetString(Constants.traceX), traceData.size);
            traceData.yList = StringUtility.deConcatFloat(PlayerPrefs.GetString(Constants.traceY), traceData.size);
        }
        return traceData;
    }

    /// <summary>
    /// Null clears the trace, leaving an empty one for the map.
    /// </summary>
    public void setTraceData(TraceData traceData) {
        if (traceData == null) {
            traceData = new TraceData();
        }
        // All three keys are rewritten on each call, so the size read back always comes from the
        // same call as the two lists.
        PlayerPrefs.SetInt(Constants.traceSize, traceData.size);
        PlayerPrefs.SetString(Constants.traceX, StringUtility.concat(traceData.xList));
        PlayerPrefs.SetString(Constants.traceY, StringUtility.concat(traceData.yList));
    }

    /// <summary>
    /// Forgets the local progress of the previous profile: current point, score and trace.
    /// </summary>
    public void resetPlayerSave() {
        setPoiCurrent(0);
        setScore(0);
        setLoadTrace(0);
        // Storing an empty trace rather than deleting the keys makes getTraceData return an empty
        // TraceData afterwards, not null.
        setTraceData(null);
    }
}
