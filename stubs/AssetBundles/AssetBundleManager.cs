// Replacement for the AssetBundleManager library (outside code). Its downloading is the Server issue's work.
using System;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleManager : MonoBehaviour
    {
        public static AssetBundleManifest AssetBundleManifestObject { internal get; set; }

        public static void SetSourceAssetBundleURL(string absolutePath) { }

        public static AssetBundleLoadManifestOperation Initialize() { return null; }

        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type) { return null; }

        public static LoadedAssetBundle GetLoadedAssetBundle(string assetBundleName, out string error)
        {
            error = null;
            return null;
        }
    }
}
