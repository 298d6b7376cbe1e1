// The host's part: starts the game at FirstRun and runs frames in real time until Application.Quit or the end of
// standard input, carrying out one command a line.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) is not null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        var player = new Player();
        player.Start();
        reader.Start();
        while (!Host.QuitRequested)
        {
            while (!player.Waiting && lines.TryTake(out var line)) player.Execute(line);
            if (lines.IsCompleted && !player.Waiting) Application.Quit();
            player.Frame();
            Thread.Sleep(16);
        }
        return 0;
    }
}
