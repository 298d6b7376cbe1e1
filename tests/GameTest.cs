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
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA", dataDir);
        Environment.SetEnvironmentVariable("STANDIN_OFFLINE", null);
        Restart();
    }

    /// <summary>Quits and starts the app again on the same data.</summary>
    protected void Restart()
    {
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

    protected static GameObject Shown(string name)
    {
        return Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
    }

    protected static T Script<T>() where T : MonoBehaviour { return Host.FindScript<T>(); }

    public virtual void Dispose()
    {
        var exceptions = Host.Exceptions.ToList();
        Host.Reset();
        try { Directory.Delete(dataDir, true); } catch (IOException) { }
        Assert.Empty(exceptions);
    }
}
