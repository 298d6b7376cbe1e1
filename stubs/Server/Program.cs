// Stand-in for the game's servers: starts on 127.0.0.1 and, given a command, runs it with STANDIN_SERVER
// pointing here and stops when it ends.
//   Server [--port N] [--maintenance] [command args...]
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;

public static class Program
{
    public static int Main(string[] args)
    {
        int port = 0, i = 0;
        bool maintenance = false;
        for (; i < args.Length && args[i].StartsWith("--"); i++)
        {
            if (args[i] == "--port") port = int.Parse(args[++i]);
            else if (args[i] == "--maintenance") maintenance = true;
        }
        using var server = new StandinServer(port) { Maintenance = maintenance };
        Console.Error.WriteLine("server stand-in on " + server.BaseUrl + (maintenance ? " (maintenance)" : string.Empty));
        if (i == args.Length)
        {
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
        var start = new ProcessStartInfo(args[i]);
        foreach (var arg in args.Skip(i + 1)) start.ArgumentList.Add(arg);
        start.Environment["STANDIN_SERVER"] = server.BaseUrl;
        using var child = Process.Start(start);
        child.WaitForExit();
        return child.ExitCode;
    }
}
