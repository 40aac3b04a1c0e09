/*
 * Host example's program: starts the game with GameHost.Launch, runs the frame loop in real time
 * (about 60 frames a second), shows Debug output and takes one typed command per line on standard
 * input until quit or the end of input.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityStandIn;

public static class Program
{
    public static int Main(string[] args)
    {
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        GameHost.Launch(args);
        var clock = Stopwatch.StartNew();
        var last = 0.0;
        var resumeAt = 0.0;
        var focusSent = false;
        while (!Player.IsQuit)
        {
            var now = clock.Elapsed.TotalSeconds;
            Player.RunFrame((float)Math.Min(now - last, 0.1));
            last = now;
            if (!focusSent)
            {
                Player.SendToAll("OnApplicationFocus", true);
                focusSent = true;
            }
            while (now >= resumeAt && !Player.IsQuit && commands.TryTake(out var command))
            {
                Console.WriteLine("> " + command);
                if (command.Trim().StartsWith("wait "))
                {
                    resumeAt = now + double.Parse(command.Trim().Substring(5), CultureInfo.InvariantCulture);
                    break;
                }
                var output = GameHost.Execute(command);
                if (output.Length > 0) Console.WriteLine(output);
            }
            Thread.Sleep(Math.Max(0, (int)((last + 1.0 / 60 - clock.Elapsed.TotalSeconds) * 1000)));
        }
        return 0;
    }
}
