// The host's part: runs the game's frames and carries out the commands that stand in for the touch screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class Player
{
    public const string Help =
        "<Script>.<Method> [args]  invoke a public handler of a live script (what a button does)\n" +
        "input <object> <text>     put text into the InputField of an object\n" +
        "click <text or object>    click the shown button that shows that text (or has that name)\n" +
        "key <KeyCode>             press a key for one frame (Escape: the Android back key)\n" +
        "touch <collider>          press on the named collider of the character (e.g. Head, Body, Secret)\n" +
        "drag <dx> <dy>            move the pressed finger by that offset\n" +
        "release                   lift the finger\n" +
        "tap <collider>            press and lift; doubletap <collider> taps twice\n" +

        "say [text]                speak to the speech recognizer (nothing: silence)\n" +
        "pause / resume            the app goes to the background and comes back (OnApplicationPause)\n" +
        "wait <seconds>            let that much game time pass before the next command\n" +
        "screen                    print the active objects and the text they show\n" +
        "quit                      quit the game";

    float waitUntil;
    /// <summary>Touch steps, one a frame, as a finger gives them.</summary>
    readonly Queue<Action> touchSteps = new Queue<Action>();

    public Player()
    {
        Scenes.Register();
        AndroidJavaObject.Register(nameof(SpeechRecognizerPlugin), typeof(SpeechRecognizerPlugin));
        // The game's animator controllers go back to "NotPlaying" when a clip ends (AnimationManager waits for it).
        Animator.EndState = "NotPlaying";
    }

    public void Start(string scene = "FirstRun") { Host.Start(scene); }

    /// <summary>True while a wait command holds the next command back.</summary>
    public bool Waiting { get { return Time.time < waitUntil || touchSteps.Count > 0; } }

    /// <summary>Runs one frame, with the next touch step; without dt it lasts the real time since the last one.</summary>
    public void Frame(float? dt = null)
    {
        if (touchSteps.Count > 0) touchSteps.Dequeue()();
        Host.Frame(dt);
    }

    /// <summary>Runs frames of dt game seconds until the condition holds; false if maxSeconds of game time pass first.</summary>
    public bool RunUntil(Func<bool> condition, float maxSeconds, float dt = 0.05f)
    {
        float end = Time.time + maxSeconds;
        while (!condition())
        {
            if (Time.time >= end || Host.QuitRequested) return false;
            Frame(dt);
        }
        return true;
    }

    public void RunFor(float seconds, float dt = 0.05f) { RunUntil(() => false, seconds, dt); }

    /// <summary>Carries out one command line; what it prints is returned too.</summary>
    public string Execute(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return string.Empty;
        string output;
        // A mistyped argument is told, as an unknown command is, and the game goes on.
        try { output = Command(line); }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is OverflowException || e is InvalidCastException)
        {
            output = "cannot read the command: " + line + " (" + e.Message + ")";
        }
        if (output.Length > 0) Console.WriteLine(output.TrimEnd());
        return output;
    }

    string Command(string line)
    {
        var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = parts.Length > 1 ? parts[1] : string.Empty;
        string output;
        switch (parts[0])
        {
            case "screen": output = Host.Screen(); break;
            case "help": output = Help; break;
            case "wait": waitUntil = Time.time + float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture); return string.Empty;
            case "key": UnityEngine.Input.KeysDown.Add(Enum.Parse<KeyCode>(rest)); return string.Empty;
            case "quit": Application.Quit(); return string.Empty;
            case "pause": Host.SendPause(true); return string.Empty;
            case "resume": Host.SendPause(false); return string.Empty;
            case "say": SpeechRecognizerPlugin.Say(rest); return string.Empty;
            case "touch": output = Touch(rest); break;
            case "drag":
                var d = rest.Split(' ').Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                if (d.Length != 2) throw new FormatException("drag takes two numbers");
                touchSteps.Enqueue(() => UnityEngine.Input.mousePosition = new Vector3(UnityEngine.Input.mousePosition.x + d[0], UnityEngine.Input.mousePosition.y + d[1], 0f));
                return string.Empty;
            case "release": touchSteps.Enqueue(Release); return string.Empty;
            case "tap": output = Touch(rest); touchSteps.Enqueue(Release); break;
            case "doubletap": output = Touch(rest); touchSteps.Enqueue(Release); Touch(rest); touchSteps.Enqueue(Release); break;

            case "input": output = SetInputField(rest); break;
            case "click": output = Click(rest); break;
            default: output = parts[0].Contains('.') ? Invoke(parts[0], rest) : "unknown command: " + line; break;
        }
        return output;
    }

    static bool Fits(Type type, string value)
    {
        try { Convert.ChangeType(value, type, System.Globalization.CultureInfo.InvariantCulture); return true; }
        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return false; }
    }

    /// <summary>A press on the named collider: the engine's point test answers with it (the geometry is not written).</summary>
    string Touch(string name)
    {
        var target = Host.Objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        if (target is null) return "no collider: " + name;
        touchSteps.Enqueue(() =>
        {
            Physics2D.Touched = target.GetComponent<Collider2D>();
            UnityEngine.Input.mousePosition = target.transform.position;
            UnityEngine.Input.MouseDown = UnityEngine.Input.MouseHeld = true;
        });
        return string.Empty;
    }

    static void Release()
    {
        UnityEngine.Input.MouseUp = true;
        UnityEngine.Input.MouseHeld = false;
    }

    static string SetInputField(string rest)
    {
        var args = rest.Split(' ', 2);
        var field = Host.Objects.Where(o => o.name == args[0] && o.activeInHierarchy)
            .Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f is not null);
        if (field is null) return "no input field: " + args[0];
        field.text = args.Length > 1 ? args[1] : string.Empty;
        return string.Empty;
    }

    /// <summary>Clicks the shown button with that name or showing that text; "label #N" clicks the Nth of them.</summary>
    static string Click(string label)
    {
        int n = 1;
        var hash = label.LastIndexOf(" #");
        if (hash > 0 && int.TryParse(label.Substring(hash + 2), out n)) label = label.Substring(0, hash);
        var button = Host.Objects.Where(o => o.activeInHierarchy && Visible(o.transform))
            .Select(o => o.GetComponents<Button>().FirstOrDefault())
            .Where(b => b is not null && (b.gameObject.name == label || Shows(b.transform, label))).Skip(n - 1).FirstOrDefault();
        if (button is null) return "no shown button: " + label;
        button.onClick.Invoke();
        return string.Empty;
    }

    /// <summary>On screen as far as scale goes: neither the object nor a parent is scaled to nothing.</summary>
    public static bool Visible(Transform t) { return t is null || (t.localScale.x != 0f && Visible(t.parent)); }

    /// <summary>Whether the object or one of its shown children shows that text.</summary>
    static bool Shows(Transform t, string text)
    {
        if (t.gameObject.GetComponents<Text>().Any(x => x.text == text)) return true;
        foreach (Transform child in t)
            if (child.gameObject.activeSelf && Shows(child, text)) return true;
        return false;
    }

    static string Invoke(string target, string rest)
    {
        int dot = target.LastIndexOf('.');
        string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
        var script = Host.FindScripts(typeName).OrderBy(s => s.gameObject.activeInHierarchy ? 0 : 1).FirstOrDefault();
        if (script is null) return "no live script: " + typeName;
        // Words are the arguments; a method that needs one text takes the whole rest of the line.
        var args = rest.Length == 0 ? new string[0] : rest.Split(' ');
        int Required(System.Reflection.MethodInfo m) => m.GetParameters().Count(p => !p.HasDefaultValue);
        var method = script.GetType().GetMethods()
            .Where(m => m.Name == methodName && !m.IsStatic && Required(m) <= Math.Max(args.Length, 1) && m.GetParameters().Length >= Math.Min(args.Length, 1))
            .OrderBy(m => m.GetParameters().Length == args.Length ? 0 : 1).ThenBy(m => m.GetParameters().Length)
            .ThenBy(m => m.GetParameters().Zip(args, (p, a) => Fits(p.ParameterType, a) ? 0 : 1).Sum()).ThenBy(m => m.GetParameters().Count(p => p.ParameterType == typeof(string)))
            .FirstOrDefault();
        if (method is null) return "no public method for these arguments: " + target;
        var parameters = method.GetParameters();
        if (parameters.Length > 0 && Required(method) <= 1 && parameters[0].ParameterType == typeof(string) && args.Length > parameters.Length)
            args = new[] { rest };
        var values = parameters.Select((p, i) => i < args.Length
            ? Convert.ChangeType(args[i], p.ParameterType, System.Globalization.CultureInfo.InvariantCulture)
            : p.DefaultValue).ToArray();
        try
        {
            if (method.Invoke(script, values) is IEnumerator routine) script.StartCoroutine(routine);
        }
        catch (System.Reflection.TargetInvocationException e)
        {
            // Logged where the engine logs a script's exceptions, so a test sees it too.
            Host.LogException(e.InnerException);
        }
        return string.Empty;
    }
}
