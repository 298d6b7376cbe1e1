using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game afresh through the player: a fresh STANDIN_DATA, the engine stand-in emptied, and the
/// project's "only one of me" flags cleared, as a new start of the app would have them.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly Player player = new Player();
    protected readonly StandinServer server = new StandinServer();
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA", dataDir);
        Environment.SetEnvironmentVariable("STANDIN_OFFLINE", null);
        Environment.SetEnvironmentVariable("STANDIN_SERVER", server.BaseUrl);
        Restart();
    }

    /// <summary>Quits and starts the app again on the same data.</summary>
    protected void Restart()
    {
        Application.Quit();
        Host.Frame(0.01f);
        Host.Reset();
        DontDestroyManager.DestroyAll();
        foreach (var f in typeof(ManagerList).Assembly.GetTypes()
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            .Where(f => f.Name == "IsExist" && f.FieldType == typeof(bool) && !f.IsLiteral))
            f.SetValue(null, false);
    }

    protected void Begin(string scene)
    {
        player.Start(scene);
        player.RunFor(0.1f);
    }

    protected void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            player.Execute(command);
            player.RunFor(0.1f);
        }
    }

    /// <summary>The text of the shown object of that name.</summary>
    protected static string TextOf(string name)
    {
        return Shown(name)?.GetComponent<UnityEngine.UI.Text>().text;
    }

    protected static GameObject Shown(string name)
    {
        return Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    protected static T Script<T>() where T : MonoBehaviour { return Host.FindScript<T>(); }

    public virtual void Dispose()
    {
        var exceptions = Host.Exceptions.ToList();
        Host.Reset();
        server.Dispose();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        Assert.Empty(exceptions);
    }
}
