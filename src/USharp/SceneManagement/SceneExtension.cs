/*
 * Hides a loaded scene without unloading it, and shows it again later. Disable moves all of the
 * scene's root objects under one inactive root object named "_Disable". Enable moves them back out
 * and destroys that group. A static set of scene names records which scenes are hidden; IsEnabled
 * reads it and SceneDirector relies on it. Events are raised after each change.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace USharp.SceneManagement
{
    public static class SceneExtension
    {
        /// <summary>
        /// Keyed by scene name, so loaded scenes that share a name also share one hidden state.
        /// </summary>
        private static HashSet<string> _disabledScenes = new HashSet<string>();

        static SceneExtension()
        {

            SceneManager.sceneLoaded += (loadedScene, mode) =>
            {
               
            }; 
            SceneManager.sceneUnloaded += (unloadedScene) =>
            {
                // Unloading a hidden scene drops its name, so a later load under the same name
                // counts as enabled.
                if (_disabledScenes.Remove(unloadedScene.name))
                {
                    return;
                }
               
            };
        }

        public static bool IsEnabled(this Scene scene)
        {
            return !_disabledScenes.Contains(scene.name);
        }

        public static void Enable(this Scene scene)
        {
            if (!scene.isLoaded)
            {
                Debug.LogError("Can not enable scene that is not loaded!");
                return;
            }
            if (IsEnabled(scene)) return;
            // First throws InvalidOperationException if the scene is marked hidden but no root
            // object named "_Disable" is present.
            var rootGroup = scene.GetRootGameObjects().Where(arg => arg.name == DISABLE_GROUP_NAME).First();
            // DetachChildren turns the former roots into root objects again before the group is
            // destroyed, so they survive the group's destruction.
            rootGroup.transform.DetachChildren();
            GameObject.Destroy(rootGroup);
            _disabledScenes.Remove(scene.name);
            if(onSceneEnable != null)
            {
                onSceneEnable(scene);
            }
        }

       const string DISABLE_GROUP_NAME = "_Disable";

        public static event UnityAction<Scene> onSceneDisable;
        public static event UnityAction<Scene> onSceneEnable;

        /// <summary>
        /// 禁用Scene：把scene中所有根GameObject移到一个隐藏的GameObject下，以便于后续enable
        /// </summary>
        public static void Disable(this Scene scene)
        {
            if (!scene.isLoaded) return;
            if (!IsEnabled(scene)) return;
            var gos = scene.GetRootGameObjects();
            // New objects are created in the active scene, so the group and its new children are
            // then moved into the target scene as one.
            var disableGroup = new GameObject(DISABLE_GROUP_NAME);
            foreach (var go in gos)
            {
                go.transform.parent = disableGroup.transform;
            }
            // Deactivating only the parent hides every child, while each child keeps its own
            // active flag, so Enable brings back each object's earlier state.
            disableGroup.SetActive(false);
            SceneManager.MoveGameObjectToScene(disableGroup, scene);
            _disabledScenes.Add(scene.name);
            Debug.LogFormat("[SceneExtension] Disable Scene {0}",scene.name);
            if (onSceneDisable != null)
            {
                onSceneDisable(scene);
            }
        }
    }
}
