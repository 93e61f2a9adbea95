using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using UnityPlayer;
using Xunit.Sdk;

/// <summary>
/// One run of the game from its first scene, as stubs/start runs it, with its own data folder.
/// Run returns what the host printed for that command.
/// </summary>
public class Game {

    public readonly string dataPath = Path.Combine(GameFixture.root, Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly Host host;

    /// <summary>
    /// A first launch ends in the general intro; otherwise the intro is skipped to the menu.
    /// </summary>
    public Game(bool firstLaunch = false) {
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("persistentDataPath", dataPath);
        host = new Host(output);
        host.Start();
        if (!firstLaunch) {
            Run("IntroUI videoCameraSkipButtonPressed");
        }
    }

    /// <summary>
    /// Launches the game again on the same data folder, as reopening the app does.
    /// </summary>
    public string Restart() {
        int start = output.GetStringBuilder().Length;
        Environment.SetEnvironmentVariable("persistentDataPath", dataPath);
        host.Start();
        return output.ToString().Substring(start);
    }

    public string Output {
        get { return output.ToString(); }
    }

    public string Run(params string[] commands) {
        int start = output.GetStringBuilder().Length;
        foreach (string command in commands) {
            host.Run(command);
        }
        return output.ToString().Substring(start);
    }

    /// <summary>
    /// A value as PlayerPrefs keeps it in its file ("i:3", "s:text"), or null when not set.
    /// </summary>
    public string Saved(string key) {
        JsonElement prefs = JsonDocument.Parse(File.ReadAllText(Path.Combine(dataPath, "PlayerPrefs.json"))).RootElement;
        return prefs.TryGetProperty(key, out JsonElement value) ? value.GetString() : null;
    }

    /// <summary>
    /// Registers a profile from the profile scene, opens the mailed validation link and comes back
    /// to the menu through the profile scene, which then reads the validated state.
    /// </summary>
    public string Register(string nickName, string password, string email) {
        string text = Run("MenuUI profileButtonClicked", "ProfileUI registerButtonClicked", "type nickNameInputField " + nickName,
            "type passwordInputField " + password, "type emailInputField " + email, "ProfileUI validateButtonClicked", "Message OKButtonClicked", "Message OKButtonClicked");
        Open(MailLink(email));
        return text + Run("ProfileUI menuButtonClicked", "MenuUI profileButtonClicked", "ProfileUI menuButtonClicked");
    }

    /// <summary>
    /// The link of the last mail sent to that address, opened as a browser would.
    /// </summary>
    public static string MailLink(string email) {
        string mail = GameFixture.mails.FindLast(m => m.Contains(email));
        return Regex.Match(mail, @"http://\S+/(validate|reset)/[0-9a-f]+").Value;
    }

    public static string Open(string url) {
        using (System.Net.Http.HttpClient client = new System.Net.Http.HttpClient()) {
            return client.GetStringAsync(url).Result;
        }
    }

    /// <summary>
    /// Downloads a sample track from the track scene and comes back to the menu.
    /// </summary>
    public string DownloadTrack(string name) {
        return Run("MenuUI trackButtonClicked", "click " + name, "Message OKButtonClicked", "Message OKButtonClicked", "TrackUI menuButtonClicked");
    }
}

/// <summary>
/// Runs a test in the players' culture, French (decimal comma), and restores the culture after it.
/// </summary>
public class FrenchAttribute : BeforeAfterTestAttribute {

    private CultureInfo culture;

    public override void Before(MethodInfo test) {
        culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("fr-FR");
    }

    public override void After(MethodInfo test) {
        CultureInfo.CurrentCulture = culture;
    }
}
