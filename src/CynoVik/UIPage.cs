using UnityEngine;

namespace CynoVik
{
    /// <summary>
    /// A UIAssembly that raises OnPopup when UIStack.PopView pops its view; a view hidden by a
    /// Replace push is not popped.
    /// </summary>
    public class UIPage : UIAssembly
    {
        void OnPopup()
        {
            EnsureUIEvent(UIEventType.OnPopup).Invoke();
        }
    }
}
