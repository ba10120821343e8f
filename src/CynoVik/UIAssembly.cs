using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using USharp.UI;

namespace CynoVik
{
    /// <summary>
    /// The CynoVik face of the USharp view on this object: the view reaches it as a listener, and
    /// its OnHideEnd raises this OnHideEnd event.
    /// </summary>
    public class UIAssembly : MonoBehaviour, IUIEventListener
    {
        public enum UIEventType
        {
            OnHideEnd,
            OnPopup,
        }

        Dictionary<UIEventType, UnityEvent> _events = new Dictionary<UIEventType, UnityEvent>();

        /// <summary>
        /// Gives the event of that type, created on first use.
        /// </summary>
        public UnityEvent EnsureUIEvent(UIEventType type)
        {
            UnityEvent evt;
            if (!_events.TryGetValue(type, out evt))
            {
                evt = new UnityEvent();
                _events.Add(type, evt);
            }
            return evt;
        }

        public void OnUIEvent(UIEvent evt)
        {
            if (evt.type == USharp.UI.UIEventType.OnHideEnd)
            {
                EnsureUIEvent(UIEventType.OnHideEnd).Invoke();
            }
        }
    }
}
