using UnityEngine;
using System;

namespace AssetBundles {
    /// <summary>
    /// Loads one asset from a downloaded bundle. Written by the Server issue.
    /// </summary>
    public class AssetBundleLoadAssetOperationFull : AssetBundleLoadAssetOperation {
        protected AssetBundleRequest m_Request = null;

        public AssetBundleLoadAssetOperationFull (string bundleName, string assetName, Type type) {
        }

        public override T GetAsset<T>() {
            return null;
        }

        public override bool Update () {
            return false;
        }

        public override bool IsDone () {
            return true;
        }
    }
}
