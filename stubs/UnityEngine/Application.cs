// Engine stand-in (not Unity): application, log, saved preferences, input state, device records and maths.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        /// <summary>The game runs as its Android build does.</summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        /// <summary>STANDIN_DATA, or a folder under the user's home.</summary>
        public static string persistentDataPath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("STANDIN_DATA");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string temporaryCachePath { get { return Directory.CreateDirectory(Path.Combine(persistentDataPath, "cache")).FullName; } }

        public static string dataPath { get { return AppContext.BaseDirectory; } }

        /// <summary>
        /// Fixed here; Unity returns the version set in the build's player settings.
        /// </summary>
        public static string version { get { return "1.0"; } }

        /// <summary>NotReachable when STANDIN_OFFLINE=1.</summary>
        public static NetworkReachability internetReachability
        {
            get
            {
                return Environment.GetEnvironmentVariable("STANDIN_OFFLINE") == "1"
                    ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            }
        }

        public static void Quit()
        {
            // Only logs and flags the host; Unity exits the player.
            Debug.Log("Application.Quit");
            Host.QuitRequested = true;
        }

        /// <summary>Nothing is drawn, so the screenshot is a blank PNG.</summary>
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.IsPathRooted(filename) ? filename : Path.Combine(persistentDataPath, filename), Texture2D.BlankPng);
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
    }

    /// <summary>Kept in a file in persistentDataPath, written on Save and on quit.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values is null)
                    values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                return values;
            }
        }

        internal static void Reload() { values = null; }

        static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out var i) ? i : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, string.Empty); }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void DeleteKey(string key) { Values.Remove(key); }
        public static void DeleteAll() { Values.Clear(); }

        public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
    }

    public enum KeyCode { Escape = 27 }

    public struct Touch
    {
        public int tapCount { get; set; }
    }

    /// <summary>Input state that the host sets for a frame; the "down" and "up" states last that frame.</summary>
    public static class Input
    {
        public static Vector3 mousePosition { get; set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount { get { return touches.Length; } }
        public static bool MouseHeld { get; set; }
        public static bool MouseDown { get; set; }
        public static bool MouseUp { get; set; }
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();

        /// <summary>
        /// Only button 0 is tracked; Unity also reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && MouseDown; }
        public static bool GetMouseButton(int button) { return button == 0 && MouseHeld; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && MouseUp; }
        public static bool GetKeyDown(KeyCode key) { return KeysDown.Contains(key); }

        internal static void EndFrame()
        {
            MouseDown = MouseUp = false;
            KeysDown.Clear();
            touches = new Touch[0];
        }

        internal static void Reset()
        {
            EndFrame();
            MouseHeld = false;
            mousePosition = default;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Starts at 0 here; Unity starts at SleepTimeout.SystemSetting (-2) and applies the value
        /// to the device's screen.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Caching
    {
        /// <summary>
        /// Clears nothing here; Unity deletes cached bundles and returns whether it succeeded.
        /// </summary>
        public static bool CleanCache() { return true; }
    }

    /// <summary>The device's vibrator: a record of how often it was asked to vibrate.</summary>
    public static class Handheld
    {
        public static int VibrateCount { get; private set; }
        public static void Vibrate() { VibrateCount++; }
    }

    /// <summary>The device's microphone: one device; a recording is a silent clip of the asked length.</summary>
    public static class Microphone
    {
        public static string[] devices { get { return new[] { "Microphone" }; } }

        /// <summary>
        /// loop is ignored here; Unity wraps recording to the clip's start when it is true.
        /// </summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            return AudioClip.Create(deviceName, lengthSec * frequency, 1, frequency, false);
        }
    }

    public static class JsonUtility
    {
        /// <summary>As Unity's: public fields and [SerializeField] fields, no properties.</summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowReadingFromString,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { FieldsOnly } },
            Converters = { new LenientString() },
        };

        /// <summary>As Unity's: a string field takes a number's text, and a list or object there leaves it empty.</summary>
        sealed class LenientString : System.Text.Json.Serialization.JsonConverter<string>
        {
            public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
            {
                switch (reader.TokenType)
                {
                    case JsonTokenType.String: return reader.GetString();
                    case JsonTokenType.Null: return null;
                    case JsonTokenType.Number: return System.Text.Encoding.UTF8.GetString(reader.ValueSpan);
                    case JsonTokenType.True: return "true";
                    case JsonTokenType.False: return "false";
                    default: reader.Skip(); return string.Empty;
                }
            }

            public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options) { writer.WriteStringValue(value); }
        }

        static void FieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (info.Properties[i].AttributeProvider is not System.Reflection.FieldInfo) info.Properties.RemoveAt(i);
        }

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }
}
