// Replacement for the AssetBundleManager library (outside code): downloads bundles over the engine's web calls
// from <source URL>Android/<bundle name>, keeps the loaded ones, and drives the load operations every frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        const string PlatformName = "Android";
        static AssetBundleManager instance;
        static string baseUrl;
        static readonly Dictionary<string, LoadedAssetBundle> loaded = new Dictionary<string, LoadedAssetBundle>();
        static readonly Dictionary<string, WWW> downloading = new Dictionary<string, WWW>();
        static readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        static readonly List<AssetBundleLoadOperation> inProgress = new List<AssetBundleLoadOperation>();

        public static AssetBundleManifest AssetBundleManifestObject { get; set; }

        public static void SetSourceAssetBundleURL(string absolutePath)
        {
            // This stub fixes the platform folder to Android, whereas the library's
            // AssetBundleManager appends the name of the running platform.
            baseUrl = absolutePath + PlatformName + "/";
        }

        /// <summary>Starts a manager afresh and loads the manifest from the platform's bundle.</summary>
        public static AssetBundleLoadManifestOperation Initialize()
        {
            if (instance == null)
            {
                loaded.Clear(); downloading.Clear(); errors.Clear(); inProgress.Clear();
                var go = new GameObject("AssetBundleManager");
                instance = go.AddComponent<AssetBundleManager>();
                DontDestroyOnLoad(go);
            }
            var operation = new AssetBundleLoadManifestOperation(PlatformName, "AssetBundleManifest", typeof(AssetBundleManifest));
            Download(PlatformName);
            inProgress.Add(operation);
            return operation;
        }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type)
        {
            Download(assetBundleName);
            var operation = new AssetBundleLoadAssetOperationFull(assetBundleName, assetName, type);
            inProgress.Add(operation);
            return operation;
        }

        static void Download(string assetBundleName)
        {
            // Unlike the library, which reads the manifest and loads each bundle's dependencies
            // too, this stub downloads only the named bundle.
            if (loaded.TryGetValue(assetBundleName, out var bundle)) bundle.m_ReferencedCount++;
            else if (!downloading.ContainsKey(assetBundleName)) downloading[assetBundleName] = new WWW(baseUrl + assetBundleName);
        }

        /// <summary>The bundle once it is downloaded; null while it downloads, or with the error when it failed.</summary>
        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            if (errors.TryGetValue(assetBundleName, out error)) return null;
            loaded.TryGetValue(assetBundleName, out var bundle);
            return bundle;
        }

        void Update()
        {
            foreach (var pair in new List<KeyValuePair<string, WWW>>(downloading))
            {
                if (!pair.Value.isDone) continue;
                downloading.Remove(pair.Key);
                if (pair.Value.error != null)
                {
                    errors[pair.Key] = "Failed downloading bundle " + pair.Key + ": " + pair.Value.error;
                    continue;
                }
                try { loaded[pair.Key] = new LoadedAssetBundle(AssetBundle.LoadFromMemory(pair.Value.bytes)); }
                catch (System.IO.InvalidDataException e) { errors[pair.Key] = pair.Key + " is not a bundle: " + e.Message; }
            }
            for (int i = 0; i < inProgress.Count;)
            {
                if (inProgress[i].Update()) i++;
                else inProgress.RemoveAt(i);
            }
        }
    }
}
