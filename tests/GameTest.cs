using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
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
    protected readonly Player player;
    protected StandinServer server;
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("STANDIN_DATA", dataDir);
        Environment.SetEnvironmentVariable("STANDIN_OFFLINE", null);
        StartServer();
        Restart();
        player = new Player();
    }

    /// <summary>Starts the server stand-in on this test's data; it keeps its users there.</summary>
    protected void StartServer()
    {
        server = new StandinServer();
        Environment.SetEnvironmentVariable("STANDIN_SERVER", server.BaseUrl);
    }

    /// <summary>The game's static fields as a new process has them, taken before any test runs.</summary>
    static readonly List<KeyValuePair<FieldInfo, Func<object>>> initialStatics = InitialStatics();

    static List<KeyValuePair<FieldInfo, Func<object>>> InitialStatics()
    {
        var list = new List<KeyValuePair<FieldInfo, Func<object>>>();
        foreach (var type in typeof(ManagerList).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                if (f.IsLiteral || f.IsInitOnly) continue;
                object value = f.GetValue(null);
                Func<object> initial = () => value;
                if (value is Array array) initial = () => array.Clone();
                else if (value is System.Collections.ICollection && value.GetType().IsGenericType)
                {
                    var copy = Activator.CreateInstance(value.GetType(), value);
                    initial = () => Activator.CreateInstance(copy.GetType(), copy);
                }
                list.Add(new KeyValuePair<FieldInfo, Func<object>>(f, initial));
            }
        }
        return list;
    }

    /// <summary>Quits and starts the app again on the same data: the game's static state is as a new process has it.</summary>
    protected void Restart()
    {
        Application.Quit();
        Host.Frame(0.01f);
        Host.Reset();
        foreach (var s in initialStatics) s.Key.SetValue(null, s.Value());
    }

    protected void Begin(string scene)
    {
        player.Start(scene);
        player.RunFor(0.1f);
    }

    /// <summary>
    /// Starts at the title, waits for the items to load and taps into the room. Voice is off unless a test turns
    /// it on, so that lines show without synthesis.
    /// </summary>
    protected void EnterMain(bool voice = false)
    {
        PlayerPrefs.SetInt("voice", voice ? 1 : 0);
        PlayerPrefs.Save();
        Begin("Title");
        Assert.True(player.RunUntil(() => Shown("Start") is not null, 20f));
        Run("Title.OnScreenClicked");
        Assert.Equal("Main", Host.ActiveScene);
    }

    /// <summary>Plays the returning user 1001, who has 5 free diamonds on the server and on the device.</summary>
    protected void EnterAsTaro()
    {
        PlayerPrefs.SetString("user_id", "1001");
        PlayerPrefs.SetString("user_token", "token-1001");
        PlayerPrefs.SetInt("free_diamond", 5);
        EnterMain();

        Assert.True(player.RunUntil(() => server.Requests.Contains("game.php free"), 5f));
        player.RunFor(1f);
    }

    /// <summary>Runs until the character's speech bubble shows the whole line.</summary>
    protected bool Says(string line, float seconds = 15f)
    {
        return player.RunUntil(() => TextOf("HitomiUtterance") == line, seconds);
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

    /// <summary>The object of that name that is on screen: active, and neither it nor a parent scaled to nothing.</summary>
    protected static GameObject Shown(string name)
    {
        return Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy && Player.Visible(o.transform));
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
