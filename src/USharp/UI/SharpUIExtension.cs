/*
 * Adds two helpers to any MonoBehaviour: one returns the nearest UIStack on the object or its
 * parents, and the other logs a message prefixed with the object's name and the current time.
 */
using UnityEngine;

namespace USharp.UI
{
    public static class SharpUIExtension
    {
        public static UIStack GetStack(this MonoBehaviour mono)
        {
            return mono.GetComponentInParent<UIStack>();
        }
        public static void Log(this MonoBehaviour mono,string message)
        {
            Debug.LogFormat("[{0}][{1}]{2}",mono.name,Time.time,message);
        }
    }
}
