/*
 * Base of the tests: each test gets a fresh engine loop and its own save folder, and starts the
 * game as the host example does. Game statics that outlive a run (the message listeners of pages
 * that were never released) are cleared.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", SaveFolder);
        Player.EchoLogs = false;
        Player.Reset();
        foreach (var f in typeof(MessageDispatcher).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
            (f.GetValue(null) as IDictionary)?.Clear();
    }

    /// <summary>Launches the game and runs it until the city page shows.</summary>
    protected void StartGame(params string[] args)
    {
        GameHost.Launch(args);
        Player.RunFrame(1f / 60f);
        Player.SendToAll("OnApplicationFocus", true);
        Player.RunFor(3);
    }

    protected static string Run(string command) => GameHost.Execute(command);

    /// <summary>Runs a command, then lets the game play on for a while.</summary>
    protected static string Do(string command, float seconds = 1f)
    {
        var output = Run(command);
        Player.RunFor(seconds);
        return output;
    }

    public virtual void Dispose()
    {
        var errors = Player.Exceptions.ToList();
        Player.Reset();
        try { Directory.Delete(SaveFolder, true); } catch (IOException) { }
        Assert.Empty(errors);
    }
}
