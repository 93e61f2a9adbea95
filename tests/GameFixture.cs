extern alias gameServer;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;
using GameServer = gameServer::GameServer;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One server stand-in and one FTP server on free loopback ports for all tests; the game's
/// Constants read their addresses from the environment, so they are set before any game class runs.
/// </summary>
public class GameFixture : IDisposable {

    /// <summary>
    /// The process id keeps separate test runs in separate folders; each Game adds its own folder
    /// under this one.
    /// </summary>
    public static readonly string root = Path.Combine(Path.GetTempPath(), "gametests-" + Environment.ProcessId);
    public static readonly string ftpRoot = Path.Combine(root, "ftp");
    public static int serverPort;
    public static readonly List<string> mails = new List<string>();
    private readonly Microsoft.AspNetCore.Builder.WebApplication server;
    private readonly Process ftp;

    public GameFixture() {
        serverPort = freePort();
        int ftpPort = freePort();
        Directory.CreateDirectory(Path.Combine(ftpRoot, "photo"));
        Environment.SetEnvironmentVariable("serverUrl", "http://127.0.0.1:" + serverPort + "/api/actions");
        Environment.SetEnvironmentVariable("tracksResourcesUrl", "http://127.0.0.1:" + serverPort + "/track");
        Environment.SetEnvironmentVariable("ftpServer", "ftp://127.0.0.1:" + ftpPort);
        // Subscribed before Start, so no mail from the server can be missed.
        GameServer.mail += mail => mails.Add(mail);
        server = GameServer.Start(serverPort, Path.Combine(repo(), "stubs", "server", "tracks"));
        ftp = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {ftpPort} -w -d {ftpRoot} -u FTP_USER_PLACEHOLDER -P FTP_PASSWORD_PLACEHOLDER") { RedirectStandardError = true, RedirectStandardOutput = true });
        // Both redirected streams are read asynchronously, so the child never blocks on a full
        // pipe.
        ftp.BeginErrorReadLine();
        ftp.BeginOutputReadLine();
        // Polls up to 50 times at 100 ms, about 5 s; if the port never answers, the constructor
        // returns anyway.
        for (int i = 0; i < 50 && !listening(ftpPort); i++) {
            System.Threading.Thread.Sleep(100);
        }
    }

    public static string repo() {
        string dir = AppContext.BaseDirectory;
        // Walks up from the build output folder to the first folder holding
        // Assembly-CSharp.csproj; the sample tracks are found from there.
        while (!File.Exists(Path.Combine(dir, "Assembly-CSharp.csproj"))) {
            dir = Path.GetDirectoryName(dir);
        }
        return dir;
    }

    private static int freePort() {
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    private static bool listening(int port) {
        try {
            using (TcpClient client = new TcpClient("127.0.0.1", port)) {
                return true;
            }
        } catch (SocketException) {
            return false;
        }
    }

    public void Dispose() {
        ftp.Kill();
        server.StopAsync().Wait();
        Directory.Delete(root, true);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture> { }
