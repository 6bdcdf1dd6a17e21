// The start: builds the companion scene, runs about 60 frames a second in real time and takes
// typed actions from standard input without stopping the frames.
// Usage: dotnet run --project example -- [chathost:port]
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        string chatHost = null;
        int chatPort = 0;
        if (args.Length > 0)
        {
            string[] parts = args[0].Split(':');
            chatHost = parts[0];
            chatPort = int.Parse(parts[1]);
        }
        CompanionActions actions = new CompanionActions(CompanionScene.Build(chatHost, chatPort));

        BlockingCollection<string> lines = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.In.ReadLine()) != null) lines.Add(line);
            lines.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double lastFrame = 0, waitUntil = 0;
        while (!actions.Quit)
        {
            while (!actions.Quit && clock.Elapsed.TotalSeconds >= waitUntil && lines.TryTake(out string line))
            {
                try
                {
                    actions.Run(line);
                }
                catch (Exception exception)
                {
                    Console.WriteLine("Action failed: " + line.Trim() + ": " + exception.Message);
                }
                waitUntil = clock.Elapsed.TotalSeconds + actions.Wait;
                actions.Wait = 0;
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - lastFrame));
            lastFrame = now;
            Thread.Sleep(Math.Max(0, (int)((lastFrame + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000)));
        }
    }
}
