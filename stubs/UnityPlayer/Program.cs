// Stand-in for the Unity player's start: runs the host on standard input, one command a line, until quit or end of input.
using System;
using System.Text;

namespace UnityPlayer;

internal static class Program {

    static int Main() {
        Console.OutputEncoding = Encoding.UTF8;
        Host host = new Host(Console.Out);
        host.Start();
        string line;
        while (!host.finished && (line = Console.ReadLine()) != null) {
            host.Run(line);
        }
        return 0;
    }
}
