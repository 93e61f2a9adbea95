using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityPlayer;

/// <summary>
/// One run of the game from its first scene, as stubs/start runs it, with its own data folder.
/// Run returns what the host printed for that command.
/// </summary>
public class Game {

    public readonly string dataPath = Path.Combine(GameFixture.root, Guid.NewGuid().ToString("N"));
    private readonly StringWriter output = new StringWriter();
    private readonly Host host;

    public Game() {
        Directory.CreateDirectory(dataPath);
        Environment.SetEnvironmentVariable("persistentDataPath", dataPath);
        host = new Host(output);
        host.Start();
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
    /// Downloads a sample track from the track scene and comes back to the menu.
    /// </summary>
    public string DownloadTrack(string name) {
        return Run("MenuUI trackButtonClicked", "click " + name, "Message OKButtonClicked", "Message OKButtonClicked", "TrackUI menuButtonClicked");
    }
}
