// Stand-in for the game's server, from the command line: dotnet run --project stubs/server -- <port> [tracksFolder]
using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Hosting;

internal static class Program {

    public static int Main(string[] args) {
        int port;
        if (args.Length < 1 || !int.TryParse(args[0], out port)) {
            Console.Error.WriteLine("usage: server <port> [tracksFolder]");
            return 2;
        }
        // Default: stubs/server/tracks, seen from bin/<configuration>/<framework>.
        string tracksFolder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "tracks");
        WebApplication app = GameServer.Start(port, tracksFolder);
        Console.WriteLine("Serveur du jeu sur " + app.Urls.First() + ", parcours dans " + Path.GetFullPath(tracksFolder));
        app.WaitForShutdown();
        return 0;
    }
}
