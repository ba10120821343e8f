/*
 * Runs one action on the nearest UIStack when the Button on this object is clicked: either it
 * pushes the configured view with the chosen mode or it pops.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace USharp.UI
{
    public class UIStackActionButton : MonoBehaviour
    {
        public enum Action
        {
            Push,
            Pop,
        }
        [SerializeField]
        Action      _action;
        [SerializeField]
        string      _pushViewName;
        [SerializeField]
        PushMode _pushMode;
        void Start()
        {
            // The stack is looked up on every click, so the button acts on whichever stack is its
            // parent at the time of the click.
            GetComponent<Button>().onClick.AddListener(() =>
            {
                if(_action == Action.Push)
                {
                    this.GetStack().PushView(_pushViewName,_pushMode);
                }
                else if (_action == Action.Pop)
                {
                    this.GetStack().PopView();
                }
            });
        }
    }
}
