using System;
using System.IO;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The jobs that go through the server and FTP stand-ins.
/// </summary>
[Collection("game")]
public class OnlineTests {

    // The last value the text at that path was shown with.
    static string Shown(string output, string path) {
        // Multiline lets ^ and $ match at each line of the output, and Regex.Escape keeps
        // characters in the path from acting as pattern syntax; (.*) stops at the end of the line,
        // so only that line's value is captured.
        MatchCollection shown = Regex.Matches(output, "^text " + Regex.Escape(path) + ": (.*)$", RegexOptions.Multiline);
        // Returns the last match, so when the same path is shown several times during one Run the
        // final value wins; returns null when the path never appears.
        return shown.Count == 0 ? null : shown[shown.Count - 1].Groups[1].Value;
    }

    /// <summary>
    /// Expected line of a two-button message: Asked("x") gives "message: x [OK/Annuler]".
    /// </summary>
    static string Asked(string text) {
        return "message: " + text + " [OK/Annuler]";
    }

    /// <summary>
    /// Expected line of a one-button message: Told("x") gives "message: x [OK]".
    /// </summary>
    static string Told(string text) {
        return "message: " + text + " [OK]";
    }

    /// <summary>
    /// Three type commands for the profile form, in the order nickname, password, email, passed
    /// straight to Run.
    /// </summary>
    static string[] Fill(string nickName, string password, string email) {
        return new[] { "type nickNameInputField " + nickName, "type passwordInputField " + password, "type emailInputField " + email };
    }

    static string Unique(string prefix) {
        // Format "N" gives 32 hex digits with no hyphens, so Unique("saver") yields something like
        // "saver3f9a1c".
        return prefix + Guid.NewGuid().ToString("N").Substring(0, 6);
    }

    /// <summary>
    /// validatedText is a path for Shown; the other constants are "Component method" commands sent
    /// through Run.
    /// </summary>
    const string validatedText = "ProfileUI/validatedText";
    const string ok = "Message OKButtonClicked";
    const string cancel = "Message cancelButtonClicked";
    const string validate = "ProfileUI validateButtonClicked";
    const string toProfile = "MenuUI profileButtonClicked";
    const string fromProfile = "ProfileUI menuButtonClicked";
    const string toTrack = "MenuUI trackButtonClicked";
    const string fromTrack = "TrackUI menuButtonClicked";
    const string resume = "TrackUI downloadTrackProgressButtonClicked";
    const string save = "MenuUI saveButtonClicked";
    const string register = "ProfileUI registerButtonClicked";
    const string login = "ProfileUI loginButtonClicked";

    [Fact]
    public void CommunityScoreBarShowsTheServersSumOrAsksWhenOffline() {
        Game game = new Game();
        string menu = game.DownloadTrack("Vieille ville");

        string label = Shown(menu, "MenuUI/menuPanel/usersScoreProgressionButton/Text");
        Assert.StartsWith("Score de la communaute: ", label);
        int score = int.Parse(label.Substring("Score de la communaute: ".Length));
        // GetComponentsInChildren also returns the object's own RectTransform first, so [1]
        // belongs to the first object below it. At a score of 20 the expected x scale is 20 / 50 =
        // 0.4, and at 80 it is capped at 1, compared to 3 decimal places.
        MenuUI menuUI = GameObject.Find("MenuUI").GetComponent<MenuUI>();
        // The fill bar is scaled to the share of the track's event threshold (50).
        Assert.Equal(Math.Min(score / 50f, 1f), menuUI.usersScoreProgressionImage.GetComponentsInChildren<RectTransform>()[1].localScale.x, 3);
        Assert.Contains("progression en ligne dépasse 50, quelque chose pourrait bien se passer... [OK]",
            game.Run("MenuUI usersScoreProgressionButtonClicked"));

        // OK closes the threshold message. The menu is then left for InfoUI and entered again
        // while offline, and the label shown after that must be the offline text.
        string offline = game.Run(ok, "offline", "MenuUI infoButtonClicked", "InfoUI menuButtonClicked");
        Assert.Equal("Score de la communaute?", Shown(offline, "MenuUI/menuPanel/usersScoreProgressionButton/Text"));
    }

    [Fact]
    public void NewerTrackVersionIsOfferedOncePerLaunchAndDownloaded() {
        Game game = new Game();
        game.DownloadTrack("Bord du lac");
        // An older version stored while the game is closed.
        string prefs = Path.Combine(game.dataPath, "PlayerPrefs.json");
        // Values in PlayerPrefs.json carry a type prefix such as "s:". Only the exact quoted value
        // "s:1.0" is replaced, so this step depends on the track version being stored in that
        // form.
        File.WriteAllText(prefs, File.ReadAllText(prefs).Replace("\"s:1.0\"", "\"s:0.9\""));
        string ask = Asked("Une mise-à-jour de votre parcours est disponible. Voulez-vous la télécharger?");

        // The offer shows during the launch that Restart performs, before any command is sent.
        Assert.Contains(ask, game.Restart());
        // Declined: not asked again in this launch.
        Assert.DoesNotContain(ask, game.Run(cancel, toProfile, fromProfile));
        // Declining leaves the older version stored.
        Assert.Equal("s:0.9", game.Saved("trackVersion"));

        // A new launch asks again, so the once-per-launch rule resets on each Restart.
        Assert.Contains(ask, game.Restart());
        // Accepting downloads the track again through the track scene.
        string update = game.Run(ok);
        Assert.Contains("scene: track", update);
        Assert.Contains("text TrackUI/trackSelectedText: Parcours sélectionné : Bord du lac", update);
        Assert.Contains(Told("Parcours mis à jour."), update);
        // No track buttons appear, so the update runs without the track list being built.
        Assert.DoesNotContain("trackButton(Clone)", update);
        // After the update the stored version is back to the one the server offered.
        Assert.Equal("s:1.0", game.Saved("trackVersion"));
    }

    [Fact]
    public void SaveOnlineNeedsAProfileAndAGameThenSendsTheProgression() {
        Game game = new Game();
        // With no profile at all, saving online stops at the profile prompt.
        Assert.Contains("message: Aucun profil détecté. Pour sauvegarder votre progression en ligne", game.Run(save));
        string name = Unique("saver");
        // OK closes that prompt before Register starts its own sequence.
        game.Run(ok);
        game.Register(name, "secret1", name + "@example.org");
        // No track downloaded: no game either.
        Assert.Contains(Told("Aucune partie à sauvegarder en ligne."), game.Run(save, ok));
        // Closes the "no game" message so DownloadTrack starts from the menu.
        game.Run(ok);
        game.DownloadTrack("Bord du lac");

        // A score is set directly on Player so there is progress to send; the question names the
        // downloaded track.
        Player.instance.setScore(12);
        Assert.Contains(Asked("Voulez-vous sauvegarder en ligne la progression de votre parcours 'Bord du lac'?"), game.Run(save));
        Assert.Contains(Told("Progression sauvegardée."), game.Run(ok));
    }

    [Fact]
    public void RegisterChecksLengthsThenMailsTheValidationLink() {
        Game game = new Game();
        string name = Unique("reg");
        game.Run(toProfile, register);
        // "ab" is two characters, one under the nickname minimum of 3.
        game.Run(Fill("ab", "secret1", name + "@example.org"));
        Assert.Contains(Told("Votre nickName doit faire au minimum 3 caractères."), game.Run(validate));
        // The Unique name is long enough, and "abc" is three characters, one under the password
        // minimum of 4.
        game.Run(ok, "type nickNameInputField " + name, "type passwordInputField abc");
        Assert.Contains(Told("Votre password doit faire au minimum 4 caractères."), game.Run(validate));
        // "abcd" is exactly 4 characters, so the minimum is inclusive and this passes.
        game.Run(ok, "type passwordInputField abcd");
        Assert.Contains("message: Vous allez recevoir un email de validation", game.Run(validate));

        string registered = game.Run(ok);
        Assert.Contains("message: Merci pour votre enregistrement.\n", registered);
        Assert.Equal("s:" + name, game.Saved("nickName"));
        // The password is stored encoded, so it is compared with StringUtility.encode of the typed
        // text rather than the plain text.
        Assert.Equal("s:" + StringUtility.encode("abcd"), game.Saved("password"));
        // Game.Open and Game.MailLink are static, so the link for that address is followed outside
        // this game instance and the validation page text is checked.
        Assert.Contains("Profil " + name + " validé.", Game.Open(Game.MailLink(name + "@example.org")));

        // The same nickname again is refused by the server.
        game.Run(ok, register, "type passwordInputField abcd");
        // Only the password was typed again, so the nickname left in the form is the one just
        // registered, and the server rejects it.
        Assert.Contains(Told("Erreur\nPseudo déjà utilisé."), game.Run(validate, ok));
    }

    [Fact]
    public void LoginChecksFieldsWarnsAValidatedProfileAndShowsTheServersReason() {
        Game game = new Game();
        string name = Unique("login"), email = name + "@example.org";
        game.Run(toProfile, register);
        game.Run(Fill(name, "secret1", email));
        // validate registers and the two OKs close its messages; login then opens the login form
        // with the fields left by registration.
        game.Run(validate, ok, ok, login);

        // The registration left the password field empty.
        Assert.Contains(Told("Remplissez tous les champs, svp."), game.Run(validate));
        // Not validated yet: no warning, the server refuses.
        Assert.Contains(Told("Erreur\nProfil non validé."), game.Run(ok, "type passwordInputField secret1", validate));

        // Following the mail link validates the profile on the server.
        Game.Open(Game.MailLink(email));
        // Leaving and re-entering the profile screen before login picks up the new validated
        // state.
        game.Run(ok, fromProfile, toProfile, login);
        game.Run(Fill(name, "wrong1", email));
        string warning = Asked("Changer de profil vous fera perdre votre progression locale.\nVoulez-vous changer de profil?");
        // With a validated profile, the profile-change warning comes before the request, so it
        // appears even for a wrong password.
        Assert.Contains(warning, game.Run(validate));
        // Confirming the warning sends the login, and the server's reason is shown.
        Assert.Contains(Told("Erreur\nMot-de-passe incorrect."), game.Run(ok));

        // A local score is set so that its loss on a successful profile change can be checked.
        Player.instance.setScore(30);
        Assert.Contains(warning, game.Run(ok, "type passwordInputField secret1", validate));
        Assert.Contains("message: Login réussi. ", game.Run(ok));
        // The success message leads back to the menu.
        Assert.Contains("scene: menu", game.Run(ok));
        // Changing profile dropped the local progress.
        Assert.Equal("i:0", game.Saved("score"));

        // Mon profil hides OK for a ready password; login and register show it again.
        game.Run(toProfile, "click Mon profil", "click Utiliser un existant");
        // "click" presses a visible button by its label. After Utiliser un existant the OK button
        // is back and reaches the empty-field check.
        Assert.Contains(Told("Remplissez tous les champs, svp."), game.Run("click OK"));
        game.Run(ok, "click Mon profil", "click Creer un nouveau");
        // After Creer un nouveau the OK button reaches the password length check, proving it is
        // shown there too.
        Assert.Contains(Told("Votre password doit faire au minimum 4 caractères."), game.Run("click OK"));
    }

    [Fact]
    public void ResetPasswordLinkLetsANewPasswordBeEntered() {
        Game game = new Game();
        string name = Unique("reset"), email = name + "@example.org";
        game.Register(name, "secret1", email);
        game.Run(toProfile, login);
        // Clicking reset with fields missing gives the fill-all-but-one prompt.
        Assert.Contains("message: Veuillez remplir tous les champs, excepté", game.Run("ProfileUI resetPasswordButtonClicked"));
        // Only nickname and email are filled; the password field is left out for a reset.
        game.Run(ok, "type nickNameInputField " + name, "type emailInputField " + email);
        Assert.Contains(Asked("Voulez-vous vraiment ré-initialiser votre mot-de-passe?"), game.Run("ProfileUI resetPasswordButtonClicked"));
        // Confirming sends the reset mail.
        Assert.Contains("message: Un email vous a été envoyé. ", game.Run(ok));

        // Following the link marks the password as not validated, which the re-entered profile
        // screen then shows.
        Game.Open(Game.MailLink(email));
        Assert.Equal("Mot-de-passe non-validé", Shown(game.Run(ok, fromProfile, toProfile), validatedText));
        // Until a new one is entered, saving online is refused.
        Assert.Contains("message: Le mot-de-passe de votre profil n'a pas été validé.", game.Run(fromProfile, save));

        // The new password is entered from Mon profil and validated there.
        game.Run(ok, toProfile, "ProfileUI myProfileButtonClicked", "type passwordInputField newpass1");
        string saved = game.Run(validate);
        Assert.Contains(Told("Nouveau mot-de-passe enregistré. Merci."), saved);
        Assert.Equal("Profil validé", Shown(saved, validatedText));
        // The stored password is now the encoded new one.
        Assert.Equal("s:" + StringUtility.encode("newpass1"), game.Saved("password"));
        Assert.Contains("scene: menu", game.Run(ok));

        // Reset from Mon profil and the new password entered on the same screen: the progress stays.
        Player.instance.setScore(30);
        // Local progress is set so the second reset can be checked to keep it.
        Player.instance.setPoiCurrent(2);
        // The two OKs confirm the reset and close the email notice.
        game.Run(toProfile, "click Mon profil", "click Mot-de-passe perdu?", ok, ok);
        Game.Open(Game.MailLink(email));
        // Typing the new password and clicking OK on the same screen stores it without a login
        // step.
        Assert.Contains(Told("Nouveau mot-de-passe enregistré. Merci."), game.Run("type passwordInputField newpass2", "click OK"));
        // Unlike the profile change in the login test, which left the score at "i:0", the score
        // and POI survive.
        Assert.Equal("i:30", game.Saved("score"));
        Assert.Equal("i:2", game.Saved("poiCurrent"));
    }

    [Fact]
    public void ProfileShowsTheServersValidationStateWhenOnline() {
        Game game = new Game();
        string name = Unique("state"), email = name + "@example.org";
        game.Run(toProfile, register);
        game.Run(Fill(name, "secret1", email));
        // validate registers the profile; the two OKs close the messages that follow.
        game.Run(validate, ok, ok);

        // Re-entering the profile screen asks the server again, which reports the profile as not
        // validated yet.
        Assert.Equal("Profil non-validé", Shown(game.Run(fromProfile, toProfile), validatedText));
        Game.Open(Game.MailLink(email));
        Assert.Equal("Profil validé", Shown(game.Run(fromProfile, toProfile), validatedText));
        // The validated state is also stored locally as "i:1".
        Assert.Equal("i:1", game.Saved("validated"));

        game.Run(fromProfile, "offline", toProfile);
        // "screen" prints the current screen; offline the validation label is absent.
        Assert.DoesNotContain(validatedText, game.Run("screen"));
    }

    [Fact]
    public void TrackListComesFromTheServerOnlyOnline() {
        Game game = new Game();
        // Opening the track screen online fetches the list and shows that none is chosen yet.
        string list = game.Run(toTrack);
        Assert.Contains("text TrackUI/trackSelectedText: Aucun parcours sélectionné.", list);
        // The trailing newline makes each match end with the line, so only a button whose text is
        // exactly that name matches.
        Assert.Contains("trackSelectionContent/trackButton(Clone)/Text: Vieille ville\n", list);
        Assert.Contains("trackSelectionContent/trackButton(Clone)/Text: Bord du lac\n", list);

        string offline = game.Run(fromTrack, "offline", toTrack);
        Assert.Contains("message: La gestion de parcours nécessite une connection à internet", offline);
        // Offline the screen only warns and builds no track buttons.
        Assert.DoesNotContain("trackButton(Clone)", offline);
    }

    [Fact]
    public void ChoosingATrackAsksByStateThenDownloadsItWithItsKey() {
        Game game = new Game();
        game.Run(toTrack);
        // Clicking a track by its label first warns that the download is long.
        Assert.Contains("message: Le téléchargement de parcours est assez long", game.Run("click Vieille ville"));
        game.Run(cancel);

        // What OK does: the overlay shows while the zip downloads.
        GameObject.Find("Main Camera").GetComponent<Track>().downloadTrackConfirmed(null, new MessageHandlerArgs(true));
        // Because the confirmation handler was called directly and no wait has run yet, the
        // overlay can be checked while the download is still open; "wait 0.5" then lets it finish
        // and hides the overlay.
        Canvas overlay = GameObject.Find("TrackUI").GetComponent<TrackUI>().downloadTrackCanvas;
        Assert.True(overlay.enabled);
        Assert.Equal("Parcours en cours de téléchargement...\nMerci pour votre patience.", overlay.GetComponentInChildren<Text>().text);
        string done = game.Run("wait 0.5");
        Assert.False(overlay.enabled);
        Assert.Contains("text TrackUI/trackSelectedText: Parcours sélectionné : Vieille ville", done);
        Assert.Contains(Told("Parcours prêt!"), done);
        // Vieille ville is stored as track "s:1"; Bord du lac later as "s:2".
        Assert.Equal("s:1", game.Saved("trackID"));
        // The zip came with its key, which matches.
        Assert.True(Manager.instance.trackHashValidated);

        // The same track again keeps the progress; another one drops it.
        Player.instance.setPoiCurrent(3);
        // OK closes "Parcours prêt!"; choosing the same track again only notes that it is already
        // downloaded.
        Assert.Contains("message: Ce parcours est déjà téléchargé.", game.Run(ok, "click Vieille ville"));
        Assert.Contains(Told("Parcours prêt!"), game.Run(ok));
        Assert.Equal("i:3", game.Saved("poiCurrent"));
        // Choosing a different track warns that local progress will be lost, and confirming resets
        // poiCurrent to "i:0".
        Assert.Contains("message: Attention, vous allez perdre votre progression actuelle locale", game.Run(ok, "click Bord du lac"));
        Assert.Contains("Parcours sélectionné : Bord du lac", game.Run(ok));
        Assert.Equal("i:0", game.Saved("poiCurrent"));
        Assert.Equal("s:2", game.Saved("trackID"));
    }

    [Fact, French]
    public void OnlineProgressionIsCheckedConfirmedAndRestored() {
        Game game = new Game();
        string name = Unique("resume"), email = name + "@example.org";
        game.Run(toTrack);
        // Resuming online progress first needs a profile.
        Assert.Contains("message: Aucun profil détecté. Pour charger votre progression", game.Run(resume));
        game.Run(ok, fromTrack);
        game.Register(name, "secret1", email);
        game.Run(toTrack);
        // With a profile but no chosen track, resume asks for a track.
        Assert.Contains(Told("Vous devez choisir un parcours avant de commencer l'aventure."), game.Run(resume));
        game.Run(ok, fromTrack);
        game.DownloadTrack("Bord du lac");
        string ask = Asked("Voulez-vous télécharger la sauvegarde de votre progression en ligne du parcours 'Bord du lac'? Cela va écraser vos progressions locales.");
        // With both present, resume asks before overwriting local progress.
        Assert.Contains(ask, game.Run(toTrack, resume));
        // Confirming finds no save on the server for this track yet.
        Assert.Contains(Told("Erreur\nAucune sauvegarde pour ce parcours."), game.Run(ok));

        // Progress saved from this phone, then the local copy lost.
        Player.instance.setScore(25);
        Player.instance.setPoiCurrent(2);
        // A two-point trace is saved along with the score and POI.
        Player.instance.setTraceData(new TraceData { size = 2, xList = { 1.5f, 20f }, yList = { -3.25f, 4f } });
        // OK closes the error; save and OK then send the progress.
        Assert.Contains(Told("Progression sauvegardée."), game.Run(ok, fromTrack, save, ok));
        // Local progress is cleared so that the restore can be seen.
        Player.instance.resetPlayerSave();

        // OK closes the save confirmation before asking again.
        Assert.Contains(ask, game.Run(ok, toTrack, resume));
        Assert.Contains("message: Données du parcours téléchargées.", game.Run(ok));
        Assert.Equal("i:25", game.Saved("score"));
        Assert.Equal("i:2", game.Saved("poiCurrent"));
        // The X values are stored joined by commas, with 20f written as "20".
        Assert.Equal("s:1.5,20", game.Saved("traceX"));
        // "i:2" here, the same as the size of the trace that was saved.
        Assert.Equal("i:2", game.Saved("loadTrace"));
    }

    [Fact]
    public void PhotoIsUploadedByFtpOnlyWithAValidatedProfile() {
        Game game = new Game();
        game.DownloadTrack("Vieille ville");
        // At the photo POI of track 1 (index 3), standing on it.
        Player.instance.setPoiCurrent(3);
        // These coordinates are the fourth POI of track 1 (index 3); continuing opens the map, and
        // standing there opens the photo POI.
        game.Run("gps 46.2065 6.1435", "MenuUI continueButtonClicked");
        // The opening OK closes the message shown on continuing. The waits let each dialog line
        // finish typing, and the last command takes the photo.
        string[] takePhoto = { ok, "wait 1.5", "SceneUI dialogNextButtonClicked", "wait 1.5", "SceneUI dialogOkButtonClicked", "SceneUI videoCameraOkButtonClicked" };

        string refused = game.Run(takePhoto);
        // The scene opened is POI 104, and with no profile the upload is refused.
        Assert.Contains("POI=104", refused);
        Assert.Contains("message: Vous ne pouvez pas uploader votre photo", refused);
        Assert.Empty(Directory.GetFiles(Path.Combine(GameFixture.ftpRoot, "photo"), ".png"));

        string name = Unique("photo"), email = name + "@example.org";
        game.Run(ok, "SceneUI menuButtonClicked");
        game.Register(name, "secret1", email);
        game.Run("MenuUI continueButtonClicked");
        // The range [1..] drops the leading OK; here continuing after Register needs no message
        // closed before the dialog.
        Assert.Contains(Asked("Voulez-vous uploader votre photo en ligne?"), game.Run(takePhoto[1..]));
        Assert.Contains(Told("Votre photo a bien été uploadée."), game.Run(ok));
        // The file on the FTP side is named after the profile's email and holds the same bytes as
        // the local photo.png.
        Assert.Equal(File.ReadAllBytes(Path.Combine(game.dataPath, "photo.png")), File.ReadAllBytes(Path.Combine(GameFixture.ftpRoot, "photo", email + ".png")));
    }
}
