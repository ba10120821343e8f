using CynoVik;
using UnityEngine;
using UnityEngine.Events;

namespace CynoVik
{
    /// <summary>
    /// Destroys its panel when it is hidden or, for pages only, when popped, depending on the
    /// chosen strategy.
    /// </summary>
    [RequireComponent(typeof(UIAssembly))]
    public class UnloadStrategy : MonoBehaviour
    {
        public enum Strategy
        {
            Never,
            WhenHide,
            WhenPop,
        }
        [SerializeField]
        Strategy _strategy;

        public Strategy stragegy { get { return _strategy; } }

        /// <summary>
        /// The popup hook is added only when the assembly is a page. OnDestroy mirrors the same
        /// checks so every listener added here is removed.
        /// </summary>
        void Awake()
        {
            var ass = GetComponent<UIAssembly>();
            if (ass is UIPage)
            {
                ass.EnsureUIEvent(UIAssembly.UIEventType.OnPopup)
                     .AddListener(OnPopup);
            }
            ass
            .EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd)
            .AddListener(OnHideEnd);
        }

        void OnDestroy()
        {
            var ass = GetComponent<UIAssembly>();
            if(ass is UIPage)
            {
                ass.EnsureUIEvent(UIAssembly.UIEventType.OnPopup)
                     .RemoveListener(OnPopup);
            }
            ass
            .EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd)
            .RemoveListener(OnHideEnd);
        }

        void OnPopup()
        {
            if(stragegy == Strategy.WhenPop)
            {
                Destroy(gameObject);
            }
        }

        void OnHideEnd()
        {
            if (stragegy == Strategy.WhenHide)
            {
                Destroy(gameObject);
            }
        }
    }
}
