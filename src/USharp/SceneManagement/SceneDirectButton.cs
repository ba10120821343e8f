/*
 * Makes a Button on the same object either push a configured scene or go back through
 * SceneDirector. A push also tells SceneDirector what happens to the scene that is active at the
 * moment of the click.
 */
using CynoVik;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using USharp.SceneManagement;

namespace USharp.SceneManagement
{
    [RequireComponent(typeof(Button))]
    public class SceneDirectButton : MonoBehaviour
    {
        public enum DirectType
        {
            Push,
            Back,
        }
        [SerializeField]
        DirectType      _directType;
        [SerializeField]
        string      _sceneName;
        [SerializeField]
        SceneMode _currentSceneDirectMode;

        private void OnEnable()
        {
            // The listener is added in OnEnable and removed in OnDisable, so a disabled button
            // does nothing and re-enabling it does not add a second listener.
            GetComponent<Button>().onClick.AddListener(OnClick);
        }

        void OnClick()
        {
            switch (_directType)
            {
                case DirectType.Push:
                    // Only the active scene is given a mode; every other loaded scene falls back
                    // to Unload in SceneDirectConfig.
                    var cfg = new SceneDirectConfig();
                    cfg.ConfigCurrent(_currentSceneDirectMode);
                    SceneDirector.PushAsync(_sceneName, cfg);
                    break;
                case DirectType.Back:
                    SceneDirector.BackAsync();
                    break;
            }
        }

        private void OnDisable()
        {
            GetComponent<Button>().onClick.RemoveListener(OnClick);
        }
    }
}
