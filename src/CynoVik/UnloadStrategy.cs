/*
 * Destroys this GameObject once a hide finishes or a page is popped, depending on the chosen
 * strategy. In Awake it subscribes to the OnHideEnd event of the UIAssembly on the same object,
 * and also to OnPopup when that component is a UIPage. OnDestroy removes the same listeners under
 * the same type check, so each subscription has a matching removal.
 */
using CynoVik;
using UnityEngine;
using UnityEngine.Events;

namespace CynoVik
{
    [RequireComponent(typeof(UIAssembly))]
    public class UnloadStrategy : MonoBehaviour
    {
        /// <summary>
        /// Never keeps the object, WhenHide destroys it at OnHideEnd, and WhenPop destroys it at
        /// OnPopup, which is only subscribed for a UIPage.
        /// </summary>
        public enum Strategy
        {
            Never,
            WhenHide,
            WhenPop,
        }
        [SerializeField]
        Strategy _strategy;

        public Strategy strategy { get { return _strategy; } }

        void Awake()
        {
            var assembly = GetComponent<UIAssembly>();
            // Only a UIPage gets the popup listener, so WhenPop has no effect on any other kind of
            // assembly.
            if (assembly is UIPage)
            {
                assembly.EnsureUIEvent(UIAssembly.UIEventType.OnPopup)
                     .AddListener(OnPopup);
            }
            assembly
            .EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd)
            .AddListener(OnHideEnd);
        }

        void OnDestroy()
        {
            var assembly = GetComponent<UIAssembly>();
            if(assembly is UIPage)
            {
                assembly.EnsureUIEvent(UIAssembly.UIEventType.OnPopup)
                     .RemoveListener(OnPopup);
            }
            assembly
            .EnsureUIEvent(UIAssembly.UIEventType.OnHideEnd)
            .RemoveListener(OnHideEnd);
        }

        void OnPopup()
        {
            if(strategy == Strategy.WhenPop)
            {
                Destroy(gameObject);
            }
        }

        void OnHideEnd()
        {
            if (strategy == Strategy.WhenHide)
            {
                Destroy(gameObject);
            }
        }
    }
}
