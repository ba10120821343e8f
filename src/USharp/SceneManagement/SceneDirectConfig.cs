/*
 * Maps scene names to what a push does to them: the scene is either unloaded or disabled and kept
 * in memory. Any scene that was not configured counts as Unload. Config returns the same instance,
 * so calls can be chained before the config is passed to SceneDirector.PushAsync.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace USharp.SceneManagement
{
    public enum SceneMode
    {
        Unload,
        Disable,
    }

    /// <summary>
    /// 场景导航配置
    /// </summary>
    public class SceneDirectConfig
    {
        Dictionary<string, SceneMode> _sceneModes = new Dictionary<string, SceneMode>();

        public SceneDirectConfig Config(string sceneName,SceneMode mode)
        {
            // Dictionary.Add throws ArgumentException on a repeated name, so each scene can be
            // configured only once per instance.
            _sceneModes.Add(sceneName, mode);
            return this;
        }


        public SceneDirectConfig ConfigCurrent(SceneMode mode)
        {
            return Config(SceneManager.GetActiveScene().name, mode);
        }

        public SceneMode GetSceneMode(string sceneName)
        {
            if (_sceneModes.ContainsKey(sceneName))
            {
                return _sceneModes[sceneName];
            }
            return SceneMode.Unload;
        }

        public List<string> GetSceneNames(IEnumerable<string> scenes,SceneMode mode)
        {
            // Keeps the order of scenes. For example, with loaded [A, B] and A set to Disable, the
            // Disable query gives [A] and the Unload query gives [B].
            return scenes.Where(arg => GetSceneMode(arg) == mode).ToList();
        }
    }
}
