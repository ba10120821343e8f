/*
 * Calls the optional onClick callback when the pointer clicks this object, and does nothing while
 * no callback is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class Clickable : MonoBehaviour, IPointerClickHandler
{
    public System.Action onClick;
    public void OnPointerClick(PointerEventData eventData)
    {
        if (onClick != null) onClick();
    }

   
}
