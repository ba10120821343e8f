/*
 * Runs stack-based scene navigation as coroutines on a persistent helper object. A push snapshots
 * every loaded scene and its state (active, enabled or hidden), then hides or unloads those scenes
 * as the config says and loads the new scene. Going back pops the latest snapshot, unloads scenes
 * not in it, reloads missing ones and shows hidden ones again. A shared _directing flag rejects a
 * push or back while another is running. Every navigation that passes its checks sends Begin
 * before any scene changes and End after the last change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace USharp.SceneManagement
{
    public enum SceneState
    {
        Active,
        Enable,
        Disable,
    }

    public enum DirectEventType
    {
        Begin,
        End,
    }

    /// <summary>
    /// Provides a host for the coroutines that outlives scene loads, so a navigation is not stopped
    /// when the scene that started it is unloaded.
    /// </summary>
    public class SceneDirectorBehaviour : MonoBehaviour
    {
        static SceneDirectorBehaviour _instance;
        public static SceneDirectorBehaviour Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Created on first access and kept across loads with DontDestroyOnLoad, so
                    // there is at most one host while _instance lives.
                    _instance = new GameObject("SceneDirectorBehaviour").AddComponent<SceneDirectorBehaviour>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }

        }
    }

    public class SceneDirectEventData
    {
        internal DirectEventType _eventType;
        public DirectEventType eventType { get { return _eventType; } }
    }

    public static class SceneDirector
    {
        public static event UnityAction<SceneDirectEventData> onDirectEvent;

        /// <summary>
        /// Each element records the scenes and their states just before one push, and BackAsync
        /// restores the most recent one.
        /// </summary>
        static Stack<SceneStackElement> _sceneStacks = new Stack<SceneStackElement>();
        /// <summary>
        /// Set after a coroutine's checks pass and cleared just before End is sent; a call made
        /// while it is set logs an error and returns without sending Begin.
        /// </summary>
        static bool _directing = false;

        private class SceneStackElement
        {
            public Dictionary<string, SceneState> scenes = new Dictionary<string, SceneState>();

            public string GetActiveSceneName()
            {
                return scenes.Where(arg => arg.Value == SceneState.Active).First().Key;
            }
        }

        static List<string> GetLoadedScenes()
        {
            List<string> scenes = new List<string>();
            // sceneCount also counts scenes that are still loading or unloading, so only fully
            // loaded scenes are added.
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded)
                {
                    scenes.Add(scene.name);
                }
            }
            return scenes;
        }
        private static SceneStackElement BuildStackElement(List<string> scenes)
        {
            var element = new SceneStackElement();
            foreach (var name in scenes)
            {
                var scene = SceneManager.GetSceneByName(name);
                // The active scene is marked Active, and the others Enable or Disable from
                // SceneExtension's hidden-scene set; for example, Menu active with Hud hidden
                // gives {Menu: Active, Hud: Disable}.
                var state = SceneExtension.IsEnabled(scene) ? SceneState.Enable : SceneState.Disable;
                if (SceneManager.GetActiveScene().name == name)
                {
                    state = SceneState.Active;
                }
                element.scenes.Add(name, state);
            }
            return element;
        }

        public static bool isDirecting { get { return _directing; } }

        public static void PushAsync(string sceneName, SceneDirectConfig cfg)
        {
            // Returns at once; the work runs across frames, so any failed check is only logged and
            // never reaches the caller.
            SceneDirectorBehaviour.Instance.StartCoroutine(_PushAsync(sceneName,cfg));
        }

        static IEnumerator _PushAsync(string sceneName,SceneDirectConfig cfg)
        {
            if (_directing)
            {
                Debug.LogError("Still in direct!");
                yield break;
            }
            List<string> loadedScenes = GetLoadedScenes();
            // Pushing a scene that is already loaded stops here, before Begin is sent.
            if (loadedScenes.Contains(sceneName))
            {
                Debug.LogWarningFormat("Already loaded scene : {0}", sceneName);
                yield break;
            }
            // A scene missing from the build settings would give no load operation.
            if (!Application.CanStreamedLevelBeLoaded(sceneName))
            {
                Debug.LogError("Can not load scene : " + sceneName);
                yield break;
            }
            _directing = true;
            {
                var data = new SceneDirectEventData {
                    _eventType = DirectEventType.Begin,
                };
                if (onDirectEvent != null)
                {
                    onDirectEvent(data);
                }
            }
            // The snapshot is taken before any scene is hidden, so scenes hidden by this push are
            // recorded with their earlier state and are shown again on Back.
            var element = BuildStackElement(loadedScenes);
            _sceneStacks.Push(element);
            List<string> disableScenes = cfg.GetSceneNames(loadedScenes, SceneMode.Disable);
            List<string> unloadedScenes = cfg.GetSceneNames(loadedScenes, SceneMode.Unload);
            foreach (var scene in disableScenes)
            {
                // Hiding happens before any unload, and hidden scenes stay loaded, so they are
                // still present when the matching Back runs.
                SceneManager.GetSceneByName(scene).Disable();
            }
            // 如果卸载场景和加载的场景数目一致， 那么切换场景时使用加载模式
            var sceneLoadMode = LoadSceneMode.Additive;
            // For example, with loaded [A, B] and no config, both scenes are Unload and 2 equals
            // 2, so Single is used; with A set to Disable, only B is unloaded and the new scene
            // loads Additive.
            if (unloadedScenes.Count == loadedScenes.Count)
            {
                // 都卸载，只剩下一个新加载的
                sceneLoadMode = LoadSceneMode.Single;
            }
            else
            {
                foreach (var unloadScene in unloadedScenes)
                {
                    Debug.LogFormat("UnloadScene : {0}",unloadScene);
                    var unloadOP = SceneManager.UnloadSceneAsync(unloadScene);
                    // The unloads are waited for one after another, so the new load starts only
                    // after every Unload scene is gone.
                    while (!unloadOP.isDone)
                    {
                        yield return null;
                    }

                }
            }
            // 加载场景，加载模式根据之前的卸载结果决定是Single还是Addtive
            AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(
                    sceneName,
                    sceneLoadMode);
            // Activation is held until the load reaches 0.9, the point where Unity waits for
            // allowSceneActivation, and is then released; yielding the operation waits for the
            // activation to finish.
            asyncOperation.allowSceneActivation = false;
            while (asyncOperation.progress < 0.9f)
            {
                yield return null;
            }
            asyncOperation.allowSceneActivation = true;
            yield return asyncOperation;
            
            // Making the new scene active lets the next push's snapshot record it as Active, which
            // Back needs to restore the active scene.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            _directing = false;
            {
                var data = new SceneDirectEventData
                {
                    _eventType = DirectEventType.End,
                };
                if (onDirectEvent != null)
                {
                    onDirectEvent(data);
                }
            }
        }

        public static void BackAsync()
        {
            SceneDirectorBehaviour.Instance.StartCoroutine(_BackAsync());
        }

        static IEnumerator _BackAsync()
        {
            if (_directing)
            {
                Debug.LogError("Still in direct!");
                yield break;
            }
            // With nothing pushed there is no snapshot to restore, so the call logs and returns
            // before sending Begin.
            if (_sceneStacks.Count == 0)
            {
                Debug.LogError("Can not back anymore!");
                yield break;
            }
            _directing = true;
            {
                var data = new SceneDirectEventData
                {
                    _eventType = DirectEventType.Begin,
                };
                if (onDirectEvent != null)
                {
                    onDirectEvent(data);
                }
            }
            var loadedSceneNames = GetLoadedScenes();
            var element = _sceneStacks.Pop();
            // Loaded scenes missing from the snapshot; for example, loaded [Menu, Shop] with
            // snapshot {Menu: Disable} gives [Shop].
            var unloadSceneNames = loadedSceneNames.Except(element.scenes.Keys);

            LoadSceneMode loadMode = LoadSceneMode.Additive;
            // 如果所有场景都将被卸载，那么切换成Single加载模式
            if (loadedSceneNames.Count == unloadSceneNames.Count())
            {
                loadMode = LoadSceneMode.Single;
            }
            else
            {
                foreach (var unloadSceneName in unloadSceneNames)
                {
                    var opt = SceneManager.UnloadSceneAsync(unloadSceneName);
                    yield return opt;
                    Debug.LogFormat("[SceneDirector] Scene Unloaded:{0}", unloadSceneName);
                }
            }

            // Only the first scene that actually needs loading uses loadMode; later ones load
            // Additive so they do not replace scenes restored just before them.
            bool firstScene = true;
            foreach (var sceneName in element.scenes.Keys)
            {
                var scene = SceneManager.GetSceneByName(sceneName);
                // Scenes still loaded are skipped here and handled by the enabling loop below; a
                // scene recorded as Disable that is no longer loaded is not loaded again.
                if (!scene.isLoaded && element.scenes[sceneName] != SceneState.Disable)
                {
                    var opt = SceneManager.LoadSceneAsync(sceneName, firstScene?loadMode:LoadSceneMode.Additive );
                    firstScene = false;
                    opt.allowSceneActivation = false;
                    while (opt.progress < 0.9f)
                    {
                        yield return null;
                    }
                    opt.allowSceneActivation = true;
                    yield return opt;
                    // The recorded active scene is made active right after its own load, before
                    // any later scene loads.
                    if (element.scenes[sceneName] == SceneState.Active)
                    {
                        scene = SceneManager.GetSceneByName(sceneName);
                        SceneManager.SetActiveScene(scene);
                    }
                    Debug.LogFormat("[SceneDirector] Scene Loaded:{0},state = {1}", sceneName, element.scenes[sceneName]);
                }
            }
            // Scenes that stayed loaded but hidden are shown again, unless the snapshot records them
            // as hidden, and the recorded active scene becomes active again.
            foreach (var scene in element.scenes.Keys)
            {
                var sceneData = SceneManager.GetSceneByName(scene);
                if (sceneData.isLoaded && ! SceneExtension.IsEnabled(sceneData) && element.scenes[scene] != SceneState.Disable)
                {
                    if (element.scenes[scene] == SceneState.Active)
                    {
                        SceneManager.SetActiveScene(sceneData);
                    }
                    sceneData.Enable();
                }
            }
            _directing = false;
            {
                var data = new SceneDirectEventData
                {
                    _eventType = DirectEventType.End,
                };
                if (onDirectEvent != null)
                {
                    onDirectEvent(data);
                }
            }
        }
    }
}
