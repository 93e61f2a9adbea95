/*
 * Drives the start, menu, intro, debug and info scenes through host commands. Each test checks the
 * output lines the host prints ("scene:", "message:", "text …", "log:"), the PlayerPrefs values
 * read by Saved, and the state of Manager.instance. TapDebugZones and the password open the debug
 * modes, GpsOff launches with location turned off, and videoLength waits long enough for a video
 * to end. Some tests save the community score on the shared server and have to undo that save.
 */
using System;
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

/// <summary>
/// Start, menu, intro, debug and info, from the menu's buttons.
/// </summary>
[Collection("game")]
public class MenuTests {

    /// <summary>
    /// The host prints this line while the intro's skip button is visible;
    /// TrackIntroShowsSkipOnTouchAndEndsInTheMap checks it appears on a touch and is gone after
    /// about a second.
    /// </summary>
    const string skip = "text IntroUI/videoCameraCanvas/videoCameraSkipButton/Text: Passer intro";
    const string loading = "text loadingScreen(Clone)/loadingScreenText: Chargement...";
    /// <summary>
    /// Shown when the downloaded track.key does not match the MD5 of track.json's current text.
    /// </summary>
    const string edited = "message: Désolé, le parcours a été édité sans autorisation. La clé ne correspond pas. [OK]";

    static bool MusicPlaying() {
        return Manager.instance.GetComponent<AudioSource>().isPlaying;
    }

    // Three taps on each hidden zone open the password prompt.
    static string TapDebugZones(Game game) {
        // Returns the output, so callers can check whether the password prompt opened. A tap
        // anywhere else, or a fourth tap on one zone, breaks the sequence (see
        // DebugTapsCountOnlyUntilATapElsewhere).
        return game.Run("touch 100 1800", "touch 100 1800", "touch 100 1800", "touch 980 1800", "touch 980 1800", "touch 980 1800");
    }

    // A launch with the phone's location turned off (gps=off, read by the host at its start).
    static T GpsOff<T>(Func<T> launch) {
        // The host reads gps only when it starts, so the variable must be set around the launch.
        // The finally block clears it even when the launch throws, so later launches get location.
        Environment.SetEnvironmentVariable("gps", "off");
        try {
            return launch();
        } finally {
            Environment.SetEnvironmentVariable("gps", null);
        }
    }

    // Long enough for a whole video (the stand-in plays one for VideoPlayer.playSeconds).
    static readonly string videoLength = "wait " + (UnityEngine.Video.VideoPlayer.playSeconds + 1);

    [Fact]
    public void StartLoadsTheDownloadedTrackChecksItsKeyAndPlaysMusic() {
        // Game skips the general intro, so its output already reaches the menu.
        Game game = new Game();
        Assert.Contains("scene: menu", game.Output);
        Assert.True(Manager.instance.locationServiceReady);
        Assert.True(MusicPlaying());
        // Before any download there are no points, and the score event still holds -1.
        Assert.Empty(Manager.instance.poiDataArray);
        Assert.Equal(-1, Manager.instance.scoreEventData.score);
        game.DownloadTrack("Bord du lac");

        // Restart runs the start again on the same data folder and returns only the output of this
        // launch, splash included.
        string start = game.Restart();

        Assert.Contains("text SplashUI/initializationText: Initialisation...\nMerci pour votre patience.\nlog: Start location\nscene: menu", start);
        Assert.Contains("text MenuUI/menuPanel/newGameButton/Text: Nouvelle partie", start);
        // The key matches because track.json was not touched after the download.
        Assert.True(Manager.instance.trackHashValidated);
        Assert.Equal("Bord du lac", Manager.instance.trackData.name);
        Assert.Equal(5, Manager.instance.routeData.gpsPointList.Count);
        Assert.True(Manager.instance.locationServiceReady);
        Assert.True(MusicPlaying());
    }

    [Fact]
    public void NewGameWarnsResetsTheProgressAndPlaysTheTrackIntro() {
        Game game = new Game();
        Assert.Contains("message: Vous devez choisir un parcours avant de commencer l'aventure. [OK]", game.Run("MenuUI newGameButtonClicked", "Message OKButtonClicked"));
        game.DownloadTrack("Vieille ville");
        // Local progress from the debug point field (continue, then cancel).
        TapDebugZones(game);
        // Switching the debug mode shows poiInputField; typing 3 and pressing continue stores
        // poiCurrent 3, even though the following prompt is cancelled.
        game.Run("type debugPasswordInputField DEBUG_PASSWORD_PLACEHOLDER", "MenuUI debugPasswordButtonClicked", "MenuUI switchDebugModeButtonClicked",
            "type poiInputField 3", "MenuUI continueButtonClicked", "Message cancelButtonClicked");
        Assert.Equal("i:3", game.Saved("poiCurrent"));

        string text = game.Run("MenuUI newGameButtonClicked");
        // There is local progress and no profile, so the player is warned that local data will be
        // overwritten.
        Assert.Contains("message: Sans profil, il n'est pas possible de sauvegarder la partie en ligne.\nAttention, cela va écraser vos données locales.\nCommencez une nouvelle partie? [OK/Annuler]", text);
        game.Run("Message cancelButtonClicked");
        Assert.Equal("i:3", game.Saved("poiCurrent"));

        // OK resets poiCurrent, score and traceSize to 0, stops the music and plays the track's
        // intro1.mp4 from the downloaded Track folder.
        text = game.Run("MenuUI newGameButtonClicked", "Message OKButtonClicked");

        Assert.Contains("scene: intro\nlog: video " + game.dataPath + "/Track/POI/data/video/intro1.mp4", text);
        Assert.Equal("i:0", game.Saved("poiCurrent"));
        Assert.Equal("i:0", game.Saved("score"));
        Assert.Equal("i:0", game.Saved("traceSize"));
        Assert.False(MusicPlaying());
    }

    [Fact]
    public void StartAndContinueCheckTheKeyFirstThenGpsThenTheTrack() {
        // GpsOff takes the constructor as a lambda, so the host sees gps=off while it starts.
        Game game = GpsOff(() => new Game());
        Assert.False(Manager.instance.locationServiceReady);
        Assert.Contains("message: La localisation GPS n'est pas active. Veillez l'activer afin d'utiliser cette application. [OK]", game.Run("MenuUI newGameButtonClicked"));
        game.Run("Message OKButtonClicked");
        game.DownloadTrack("Bord du lac");
        // One appended space changes the MD5 of track.json, so it no longer matches the track.key
        // written at download.
        File.AppendAllText(Path.Combine(game.dataPath, "Track", "track.json"), " ");

        GpsOff(game.Restart);

        Assert.False(Manager.instance.trackHashValidated);
        // The key is checked before GPS: with location off, the edited-track message still comes
        // first.
        Assert.Contains(edited, game.Run("MenuUI newGameButtonClicked"));
        Assert.Contains(edited, game.Run("Message OKButtonClicked", "MenuUI continueButtonClicked"));
        // After that message no scene is loaded.
        Assert.DoesNotContain("scene:", game.Run("Message OKButtonClicked"));
    }

    [Fact]
    public void NewGameAndContinueAskByProfileState() {
        Game game = new Game();
        game.DownloadTrack("Bord du lac");
        // Registers without opening the mailed link, so the profile is not yet validated.
        game.Run("MenuUI profileButtonClicked", "ProfileUI registerButtonClicked", "type nickNameInputField menuUnvalidated",
            "type passwordInputField secret1", "type emailInputField menu.unvalidated@example.org", "ProfileUI validateButtonClicked", "Message OKButtonClicked", "Message OKButtonClicked", "ProfileUI menuButtonClicked");
        Assert.Contains("message: Sans profil validé, il n'est pas possible de sauvegarder la partie en ligne.\nCommencez une nouvelle partie? [OK/Annuler]", game.Run("MenuUI newGameButtonClicked"));
        game.Run("Message cancelButtonClicked");

        // Opening the link validates the profile on the server; the profile scene visit after it
        // lets the game read that state.
        Game.Open(Game.MailLink("menu.unvalidated@example.org"));
        game.Run("MenuUI profileButtonClicked", "ProfileUI menuButtonClicked");
        // A complete profile without progress starts at once.
        string text = game.Run("MenuUI newGameButtonClicked");
        // Nothing is asked before the intro; "Bord du lac" has no intro video, so the map follows
        // in the same output.
        Assert.Contains("scene: intro", text);
        Assert.DoesNotContain("message:", text.Substring(0, text.IndexOf("scene: intro")));
        Assert.Contains("scene: map", text);
        game.Run("MapUI menuButtonClicked");

        // The password reset link leaves the password not validated.
        game.Run("MenuUI profileButtonClicked", "ProfileUI loginButtonClicked", "type nickNameInputField menuUnvalidated", "type emailInputField menu.unvalidated@example.org",
            "ProfileUI resetPasswordButtonClicked", "Message OKButtonClicked", "Message OKButtonClicked");
        // The reset link, opened after a login with only name and email, leaves passwordReady at
        // 0.
        Game.Open(Game.MailLink("menu.unvalidated@example.org"));
        game.Run("ProfileUI menuButtonClicked", "MenuUI profileButtonClicked", "ProfileUI menuButtonClicked");
        Assert.Equal("i:0", game.Saved("passwordReady"));
        Assert.Contains("message: Mot-de-passe non-validé\nCommencez une nouvelle partie? [OK/Annuler]", game.Run("MenuUI newGameButtonClicked"));
        game.Run("Message cancelButtonClicked");
        // The game started above went no further than point 0, and continue treats point 0 as no
        // local game.
        Assert.Contains("message: Pas de partie enregistrée en local.", game.Run("MenuUI continueButtonClicked"));
    }

    [Fact]
    public void ContinueShowsTheLoadingScreenThenTheMapAtTheClampedPoint() {
        Game game = new Game();
        game.DownloadTrack("Vieille ville");
        Assert.Contains("message: Pas de partie enregistrée en local. Si vous avez déjà réalisé une progression sur un parcours avec un profil, vous pouvez télécharger cet avancement dans le menu 'parcours'. [OK]",
            game.Run("MenuUI continueButtonClicked"));
        game.Run("Message OKButtonClicked");
        TapDebugZones(game);
        game.Run("type debugPasswordInputField DEBUG_PASSWORD_PLACEHOLDER", "MenuUI debugPasswordButtonClicked", "MenuUI switchDebugModeButtonClicked");

        // 50 is beyond the track, so it is clamped to 7, the last point index of "Vieille ville".
        string text = game.Run("type poiInputField 50", "MenuUI continueButtonClicked");

        Assert.Contains("message: Sans profil, il n'est pas possible de sauvegarder la partie en ligne.\nContinuer la partie? [OK/Annuler]", text);
        Assert.Equal("i:7", game.Saved("poiCurrent"));
        text = game.Run("Message OKButtonClicked");
        // Continuing shows the loading screen text right before the map scene.
        Assert.Contains(loading + "\nscene: map", text);
        // Below zero the field gives point 0, so no local game.
        game.Run("MapUI menuButtonClicked", "type poiInputField -3");
        Assert.Contains("message: Pas de partie enregistrée en local.", game.Run("MenuUI continueButtonClicked"));
        Assert.Equal("i:0", game.Saved("poiCurrent"));

        // Right after a download no game was played, yet the map gets a trace to walk on.
        game = new Game();
        game.DownloadTrack("Bord du lac");
        TapDebugZones(game);
        game.Run("type debugPasswordInputField DEBUG_PASSWORD_PLACEHOLDER", "MenuUI debugPasswordButtonClicked", "MenuUI switchDebugModeButtonClicked",
            "type poiInputField 1", "MenuUI continueButtonClicked");
        Assert.DoesNotContain("Exception", game.Run("Message OKButtonClicked", "wait 1"));
        // That visit left no fog of its own; the next one still reads a fog file.
        game.Run("MapUI menuButtonClicked");
        // The visit above wrote no fog, yet a second visit must still find a fog file to read.
        Assert.DoesNotContain("Exception", game.Run("MenuUI continueButtonClicked", "Message OKButtonClicked", "wait 1"));
    }

    [Fact]
    public void HiddenZonesOpenThePasswordPromptAndTheRightPasswordCyclesDebugModes() {
        Game game = new Game();
        Assert.Contains("text MenuUI/debugPasswordCanvas/debugPasswordButton/Text: OK", TapDebugZones(game));
        // A wrong password closes the prompt without changing debugMode.
        game.Run("type debugPasswordInputField wrong", "MenuUI debugPasswordButtonClicked");
        Assert.DoesNotContain("debugPassword", game.Run("screen"));
        Assert.Equal(0, Manager.instance.debugMode);

        TapDebugZones(game);
        // The right password enters the first debug mode ("manual nav" on the switch button) and
        // shows the FPS counter.
        string text = game.Run("type debugPasswordInputField DEBUG_PASSWORD_PLACEHOLDER", "MenuUI debugPasswordButtonClicked");
        Assert.Contains("text MenuUI/poiControlCanvas/switchDebugModeButton/Text: manual nav", text);
        Assert.Contains("text MenuUI/fpsText: FPS 50", text);
        Assert.DoesNotContain("debugPasswordButton", game.Run("screen"));
        // Each switch moves to the next mode: the second one shows poiInputField at 0 and sets
        // debugMode to 2.
        text = game.Run("MenuUI switchDebugModeButtonClicked");
        Assert.Contains("text MenuUI/poiControlCanvas/poiInputField/Text: 0", text);
        Assert.Contains("text MenuUI/poiControlCanvas/switchDebugModeButton/Text: full", text);
        Assert.Equal(2, Manager.instance.debugMode);
        // A third press goes back to 0 and removes the FPS text and the switch button from the
        // screen.
        game.Run("MenuUI switchDebugModeButtonClicked");
        Assert.Equal(0, Manager.instance.debugMode);
        string screen = game.Run("screen");
        Assert.DoesNotContain("FPS", screen);
        Assert.DoesNotContain("switchDebugModeButton", screen);
    }

    [Fact]
    public void DebugTapsCountOnlyUntilATapElsewhere() {
        Game game = new Game();
        // A tap on the plane between the zones resets both counts; a fourth tap on a zone overshoots.
        Assert.DoesNotContain("debugPassword", game.Run("touch 100 1800", "touch 100 1800", "touch 100 1800", "touch 540 960", "touch 980 1800", "touch 980 1800", "touch 980 1800"));
        // Four taps on the left zone overshoot, and the right zone's three taps after them open
        // nothing.
        Assert.DoesNotContain("debugPassword", game.Run("touch 540 960", "touch 100 1800", "touch 100 1800", "touch 100 1800", "touch 100 1800",
            "touch 980 1800", "touch 980 1800", "touch 980 1800"));
        // A reset tap clears the overshoot, so the exact sequence then opens the prompt.
        game.Run("touch 540 960");
        Assert.Contains("debugPasswordButton", TapDebugZones(game));
    }

    [Fact]
    public void EscapeAsksOnceBeforeQuitting() {
        Game game = new Game();
        Assert.Contains("message: Voulez-vous fermer l'application? [OK/Annuler]", game.Run("key Escape"));
        // A second Escape while the question is open adds nothing: exactly one object tagged
        // Message exists.
        Assert.DoesNotContain("message:", game.Run("key Escape"));
        Assert.Single(GameObject.FindGameObjectsWithTag("Message"));
        Assert.DoesNotContain("Quit", game.Run("Message cancelButtonClicked"));
        // Cancelling destroys the message without quitting.
        Assert.Empty(GameObject.FindGameObjectsWithTag("Message"));

        string text = game.Run("key Escape", "Message OKButtonClicked");

        Assert.Contains("log: Quit", text);
        // Confirming logs Quit and sets Engine.quitRequested.
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void FirstLaunchPlaysTheIntroAndVideoIntroReplaysIt() {
        // A first launch ends in the general intro from streamingAssets and saves firstLaunch as
        // 0, so later launches skip it.
        Game game = new Game(true);
        Assert.Contains("scene: menu\n", game.Output);
        Assert.EndsWith("scene: intro\nlog: video " + Application.streamingAssetsPath + "/intro.mp4\n", game.Output);
        Assert.Equal("i:0", game.Saved("firstLaunch"));
        // When the video ends, the menu returns with its music.
        Assert.Contains("scene: menu", game.Run(videoLength));
        Assert.True(MusicPlaying());

        // The menu's "Video intro" button replays the same general intro and stops the music.
        string text = game.Run("click Video intro");

        Assert.Contains("scene: intro\nlog: video " + Application.streamingAssetsPath + "/intro.mp4", text);
        Assert.False(MusicPlaying());
        Assert.Contains("scene: menu", game.Run("IntroUI videoCameraSkipButtonPressed"));
    }

    [Fact]
    public void TrackIntroShowsSkipOnTouchAndEndsInTheMap() {
        Game game = new Game();
        game.DownloadTrack("Vieille ville");
        Assert.Contains("scene: intro", game.Run("MenuUI newGameButtonClicked", "Message OKButtonClicked"));

        // Any touch during a track intro shows the skip button.
        Assert.Contains(skip, game.Run("touch 540 960"));
        Assert.Contains(skip, game.Run("wait 0.9", "screen"));
        // The button stays for 0.9 s and is gone by 1.1 s after the touch.
        Assert.DoesNotContain(skip, game.Run("wait 0.2", "screen"));
        string text = game.Run(videoLength);

        // Once the video ends, the loading screen and then the map follow.
        Assert.Contains("log: video end " + game.dataPath + "/Track/POI/data/video/intro1.mp4\n" + loading + "\nscene: map", text);
        game.Run("MapUI menuButtonClicked", "MenuUI newGameButtonClicked", "Message OKButtonClicked");
        // On a second new game the skip button goes straight to the map.
        Assert.Contains("scene: map", game.Run("touch 540 960", "IntroUI videoCameraSkipButtonPressed"));
    }

    [Fact]
    public void TrackWithoutIntroGoesStraightToTheMap() {
        Game game = new Game();
        game.DownloadTrack("Bord du lac");

        string text = game.Run("MenuUI newGameButtonClicked", "Message OKButtonClicked");

        // The intro scene is still entered, then left at once for the map, and no video plays.
        Assert.Contains("scene: intro\n" + loading + "\nscene: map", text);
        Assert.DoesNotContain("log: video", text);
    }

    [Fact]
    public void InfoShowsTheCreditsAndOpensTheWebsite() {
        Game game = new Game();
        string text = game.Run("MenuUI infoButtonClicked");
        Assert.Contains("scene: info", text);
        Assert.Contains("text InfoUI/infoText: \n<color=red>Version 1.0</color>\n\n\n<b>CREDITS</b>", text);
        // The first website button is not printed among the visible elements.
        Assert.DoesNotContain("webSite1Button", text);

        Assert.Contains("log: OpenURL http://www.trail-adventures.example", game.Run("click Besso"));
        Assert.Contains("scene: menu", game.Run("InfoUI menuButtonClicked"));
    }

    [Fact]
    public void ReachedScoreEventShowsItsMessageOnceThenFromTheScoreButton() {
        Game game = new Game();
        // Register opens the validation link, so the profile can save online.
        game.Register("menuScorer", "secret1", "menu.scorer@example.org");
        game.DownloadTrack("Vieille ville");
        game.Run("MenuUI newGameButtonClicked", "IntroUI videoCameraSkipButtonPressed", "MapUI menuButtonClicked");
        // Sets the score directly, as if 50 points had been earned on the track.
        Player.instance.setScore(50);
        try {
            Assert.Contains("message: Progression sauvegardée. [OK]", game.Run("MenuUI saveButtonClicked", "Message OKButtonClicked"));

            // The shared score now reaches the event, so coming back to the menu through the
            // profile scene opens the info scene with the event's message.
            string text = game.Run("Message OKButtonClicked", "MenuUI profileButtonClicked", "ProfileUI menuButtonClicked");

            Assert.Contains("scene: info", text);
            Assert.Contains("text InfoUI/infoText: Bravo à toute la communauté!\nVous avez atteint 50 points ensemble.\nUn cadeau vous attend à l'office du tourisme.", text);
            Assert.Contains("log: OpenURL http://www.adventures.example/evenement", game.Run("click >"));
            // Shown once: back in the menu the bar stays; its button shows the event again.
            text = game.Run("InfoUI menuButtonClicked");
            // The event message is shown only once; after that, only the progression bar's button
            // shows it again.
            Assert.DoesNotContain("scene: info", text);
            Assert.Contains("Bravo", game.Run("MenuUI usersScoreProgressionButtonClicked"));
        } finally {
            // The community score is shared by every test: take this save back out.
            game.Run("InfoUI menuButtonClicked");
            Player.instance.setScore(0);
            game.Run("MenuUI saveButtonClicked", "Message OKButtonClicked", "Message OKButtonClicked");
        }
        // Another track starts without the event reached: Info shows the credits.
        game.DownloadTrack("Bord du lac");
        // On another track the event is not reached, so Info shows the credits again.
        Assert.Contains("<b>CREDITS</b>", game.Run("MenuUI infoButtonClicked"));
    }
}
