/*
 * Defines asset bundle load operations that a coroutine can yield directly. The base class
 * implements IEnumerator so that MoveNext keeps the coroutine waiting until IsDone turns true,
 * while Update is left for an outside caller to drive. The simulation variant is done at once and
 * returns a preset object. The manifest variant publishes the loaded manifest to
 * AssetBundleManager when its request completes.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace AssetBundles {
    // Abstract class  for keeping track of the loading of assetBundles and its dependencies.
    public abstract class AssetBundleLoadOperation : IEnumerator {
        public abstract bool Update ();

        public abstract bool IsDone ();

        public object Current {
            get {
                return null;
            }
        }

        /// <summary>
        /// Only IsDone is checked here; nothing in this call advances the load.
        /// </summary>
        public bool MoveNext () {
            return !IsDone ();
        }

        public void Reset () {
        }
    }
    // Abstract class to keep track of asset loading
    public abstract class AssetBundleLoadAssetOperation : AssetBundleLoadOperation {
        public abstract T GetAsset<T>() where T : UnityEngine.Object;
    }


    public class AssetBundleLoadAssetOperationSimulation : AssetBundleLoadAssetOperation {
        UnityEngine.Object m_SimulatedObject;

        public AssetBundleLoadAssetOperationSimulation (UnityEngine.Object simulatedObject) {
            m_SimulatedObject = simulatedObject;
        }

        public override T GetAsset<T>() {
            // The as cast returns null when the preset object isn't a T.
            return m_SimulatedObject as T;
        }

        public override bool Update () {
            return false;
        }

        public override bool IsDone () {
            return true;
        }
    }


    public class AssetBundleLoadManifestOperation : AssetBundleLoadAssetOperationFull {
        public AssetBundleLoadManifestOperation (string bundleName, string assetName, Type type)
            : base (bundleName, assetName, type) {
        }

        public override bool Update () {
            base.Update ();

            // Returns false once the manifest is stored and true while the request is still
            // pending.
            if (m_Request != null &&  m_Request.isDone) {
                AssetBundleManager.AssetBundleManifestObject = GetAsset<AssetBundleManifest>();
                return false;
            } else
                return true;
        }
    }
}
