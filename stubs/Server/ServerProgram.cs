/*
 * Game server stand-in's program: starts GameServer from the command line and logs every request
 * until Ctrl+C.
 *   dotnet run --project stubs/Server -- [--port 5180] [--files FOLDER] [--route PROTOID=URL]...
 */
using System;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Reads flag and value pairs and exits with 2 on an unknown flag or a missing value. It then
/// serves until Ctrl+C, which is cancelled so that the using block can stop the server.
/// </summary>
public static class ServerProgram
{
    public static int Main(string[] args)
    {
        var port = 5180;
        string files = null;
        var routes = new List<KeyValuePair<string, string>>();
        for (var i = 0; i < args.Length; i++)
        {
            var value = i + 1 < args.Length ? args[i + 1] : null;
            switch (args[i])
            {
                case "--port" when value != null: port = int.Parse(value); i++; break;
                case "--files" when value != null: files = value; i++; break;
                case "--route" when value != null && value.Contains('='):
                    var pair = value.Split('=', 2);
                    routes.Add(new KeyValuePair<string, string>(pair[0], pair[1]));
                    i++;
                    break;
                default:
                    Console.Error.WriteLine("usage: Server [--port 5180] [--files FOLDER] [--route PROTOID=URL]...");
                    return 2;
            }
        }

        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        using var server = new GameServer(port, files, routes) { Log = Console.WriteLine };
        server.Start();
        Console.WriteLine("game server on " + server.Url + " (router at " + GameServer.RouterPath + ", files from " + (files ?? "nowhere") + "), Ctrl+C stops it");
        stop.Wait();
        return 0;
    }
}
