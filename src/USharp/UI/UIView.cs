/*
 * Shows or hides the view's GameObject and reports each step to every IUIEventListener component
 * on the same object. A Begin event is sent before SetActive and an End event after it. Start
 * hides any view that was not shown or hidden earlier. When the view is moved to a new parent, it
 * leaves the old stack's history and is hidden.
 */
using System.Collections.Generic;
using UnityEngine;

namespace USharp.UI
{
    public enum UIEventType
    {
        OnShowBegin,
        OnShowEnd,
        OnHideBegin,
        OnHideEnd,
    }

    /// <summary>
    /// A component on a view's object that UIView tells of each show and hide step.
    /// </summary>
    public interface IUIEventListener
    {
        void OnUIEvent(UIEvent evt);
    }

    public struct UIEvent
    {
        UIEventType _type;

        public UIEventType type
        {
            get
            {
                return _type;
            }

            internal set
            {
                _type = value;
            }
        }
    }
    
    public class UIView : MonoBehaviour
    {
        /// <summary>
        /// Shared as a static buffer by every view and cleared before and after each dispatch, so
        /// no list is allocated per event.
        /// </summary>
        static List<MonoBehaviour> _components = new List<MonoBehaviour>();
        bool _initialized = false;

        /// <summary>
        /// A view shown or hidden before its Start is left as it is; any other view starts hidden.
        /// </summary>
        void Start()
        {
            if (!_initialized)
            {
                Hide();
            }
        }

        public UIStack stack
        {
            get
            {
                // Only the direct parent is checked, not higher ancestors; a root view has no stack.
                return transform.parent == null ? null : transform.parent.GetComponent<UIStack>();
            }
        }

        void DispatchUIEvent(UIEvent evt)
        {
            _components.Clear();
            gameObject.GetComponents<MonoBehaviour>(_components);
            // A copy is walked, as a listener that shows or hides another view refills the buffer.
            foreach(var com in _components.ToArray())
            {
                var type = com.GetType();
                // Each component's runtime type is checked, so only components that implement
                // IUIEventListener get the event.
                if (typeof(IUIEventListener).IsAssignableFrom(type))
                {
                    var listener = com as IUIEventListener;
                    listener.OnUIEvent(evt);
                }
            }
            _components.Clear();
        }

        public void Show()
        {
            _initialized = true;
            DispatchUIEvent(new UIEvent {
                type = UIEventType.OnShowBegin
            });
            // Begin listeners run while the object still has its old active state, and End
            // listeners run after the change has taken effect.
            gameObject.SetActive(true);
            DispatchUIEvent(new UIEvent
            {
                type = UIEventType.OnShowEnd
            });
            this.Log("Show");
        }

        public void Hide()
        {
            _initialized = true;
            DispatchUIEvent(new UIEvent
            {
                type = UIEventType.OnHideBegin
            });
            gameObject.SetActive(false);
            DispatchUIEvent(new UIEvent
            {
                type = UIEventType.OnHideEnd
            });
            this.Log("Hide");
        }

        private void OnTransformParentChanged()
        {
            Hide();
        }

        /// <summary>
        /// This runs while the old parent is still attached, which lets the name be removed from
        /// that stack's history before the move.
        /// </summary>
        void OnBeforeTransformParentChanged()
        {
            var stack = this.stack;
            if (stack == null) return;
            // List.Remove drops only the first matching entry, so a name recorded twice stays once
            // in the history.
            stack.RemoveViewInStack(name);
                       
        }
    }
}
