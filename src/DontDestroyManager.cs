/*
 * Keeps a static registry of GameObjects that are meant to survive scene loads, so a component can
 * check by name whether its object already exists, and all registered objects can be destroyed
 * together.
 */
using UnityEngine;
using System.Collections.Generic;

public static class DontDestroyManager {
        private static List<GameObject> dontDestroyObjects = new List<GameObject>();


        public static void AddDontDestroyObject(GameObject obj) {
                dontDestroyObjects.Add(obj);
        }


        public static void DestroyAll() {
                foreach(GameObject obj in dontDestroyObjects) {
                        Object.DestroyImmediate(obj);
                }
                dontDestroyObjects.Clear();
        }

        /// <summary>
        /// Compares names only, so two different objects sharing a name count as the same.
        /// </summary>
        public static bool IsExist(string objName) {
                foreach(GameObject obj in dontDestroyObjects) {
                        if (obj.name.Equals(objName)) {
                                return true;
                        }
                }
                return false;
        }

}
