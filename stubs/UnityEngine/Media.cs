// Engine stand-in (not Unity): audio, animation, particles, textures, sprites, cameras and asset loading.
// Nothing is drawn or heard: each keeps a record of what it was asked.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] samples = new float[0];
        int frequency = 44100;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = new float[lengthSamples * channels], frequency = frequency };
        }

        public float length { get { return samples.Length / (float)frequency; } }

        public bool GetData(float[] data, int offsetSamples)
        {
            Array.Copy(samples, offsetSamples, data, 0, Math.Min(data.Length, samples.Length - offsetSamples));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            Array.Copy(data, 0, samples, offsetSamples, Math.Min(data.Length, samples.Length - offsetSamples));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>Every clip this source was asked to play, in order.</summary>
        public readonly List<AudioClip> Played = new List<AudioClip>();
        bool playing;
        float oneShotEnd;

        /// <summary>Playing its clip, or a one-shot clip whose length has not passed yet.</summary>
        public bool IsPlaying { get { return playing || Time.time < oneShotEnd; } }

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;

        public void Play() { Played.Add(clip); playing = true; }
        public void Stop() { playing = false; oneShotEnd = 0f; }

        public void PlayOneShot(AudioClip clip)
        {
            Played.Add(clip);
            oneShotEnd = Math.Max(oneShotEnd, Time.time + clip.length);
        }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        public int fullPathHash { get; internal set; }
    }

    public class Animator : Behaviour
    {
        /// <summary>
        /// Set by the host: the state that the game's controllers return to when a clip ends. Nothing is played, so
        /// a clip lasts ClipLength seconds of game time.
        /// </summary>
        public static string EndState;
        public static float ClipLength = 1f;
        /// <summary>A new Animator starts in the controllers' resting state.</summary>
        string state = EndState;
        float endTime;

        /// <summary>The state playing now: the one last asked for, or EndState once its clip is over.</summary>
        public string State
        {
            get
            {
                if (EndState is not null && state is not null && Time.time >= endTime) state = EndState;
                return state;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo { fullPathHash = State is null ? 0 : StringToHash("Base Layer." + State) };
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name) hash = (hash ^ c) * 16777619;
                return hash;
            }
        }

        public void Play(string stateName)
        {
            state = stateName;
            endTime = Time.time + ClipLength;
        }

        public void Stop() { state = null; }
    }

    public sealed class Animation : Behaviour
    {
        public int PlayCount { get; private set; }
        public bool Play() { PlayCount++; return true; }
    }

    public sealed class ParticleSystem : Component
    {
        public int Emitted { get; private set; }
        public Color startColor { get; set; }
        public void Emit(int count) { Emitted += count; }
    }

    public class Texture : Object { }

    public enum TextureFormat { RGBA32 = 4 }

    public sealed class Texture2D : Texture
    {
        internal static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) { this.width = width; this.height = height; }

        public int width { get; private set; }
        public int height { get; private set; }

        /// <summary>Reads the size from a PNG header; false for anything else.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data is null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
            width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
            height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
            return true;
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
    }

    public sealed class RenderTexture : Texture { }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture?.name };
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, float> Floats = new Dictionary<string, float>();
        public void SetFloat(string name, float value) { Floats[name] = value; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public class TextAsset : Object
    {
        public TextAsset() { }
        internal TextAsset(string text) { this.text = text; }
        public string text { get; private set; } = string.Empty;
    }

    /// <summary>The project ships no assets: every load gives a blank asset of the asked type.</summary>
    public static class Resources
    {
        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(Texture2D)) return new Texture2D(1, 1, TextureFormat.RGBA32, false) { name = path };
            var asset = (Object)Activator.CreateInstance(systemTypeInstance, true);
            asset.name = path;
            return asset;
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>The scene's camera; one is made blank when the scene has none.</summary>
        public static Camera main
        {
            get { return FindOrMake(); }
        }

        static Camera FindOrMake()
        {
            var camera = Host.Objects.SelectMany(o => o.components).OfType<Camera>().FirstOrDefault(c => !c.destroyed);
            return camera ?? GameObject.Find("Main Camera").GetComponent<Camera>();
        }

        /// <summary>The scene's geometry is not written: screen and world points are the same.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class Collider2D : Behaviour { }

    public static class Physics2D
    {
        /// <summary>The collider that the host's touch command names; the scene's geometry is not written.</summary>
        public static Collider2D Touched { get; set; }

        public static Collider2D OverlapPoint(Vector2 point) { return Touched; }
    }

    public class AsyncOperation : YieldInstruction, IWaitable
    {
        internal string sceneName;
        internal SceneManagement.LoadSceneMode mode;
        internal bool unload;

        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
        bool IWaitable.Done { get { return isDone; } }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public class AssetBundleManifest : Object { }

    /// <summary>A bundle is a zip whose entries are its assets by name: text for TextAsset, PNG for Sprite and Texture2D.</summary>
    public sealed class AssetBundle : Object
    {
        readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                foreach (var entry in zip.Entries)
                {
                    using var stream = new MemoryStream();
                    entry.Open().CopyTo(stream);
                    bundle.entries[Path.GetFileNameWithoutExtension(entry.FullName)] = stream.ToArray();
                }
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }

        /// <summary>The asset is read at once, so the request is done when it is returned.</summary>
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            return new AssetBundleRequest { asset = LoadAsset(name, type), isDone = true, progress = 1f };
        }

        public Object LoadAsset(string name, Type type)
        {
            if (!entries.TryGetValue(name, out var data)) return null;
            if (type == typeof(AssetBundleManifest)) return new AssetBundleManifest { name = name };
            if (type == typeof(TextAsset)) return new TextAsset(System.Text.Encoding.UTF8.GetString(data)) { name = name };
            var texture = new Texture2D(0, 0, TextureFormat.RGBA32, false) { name = name };
            texture.LoadImage(data);
            if (type == typeof(Texture2D)) return texture;
            if (type == typeof(Sprite)) return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            return null;
        }
    }
}
