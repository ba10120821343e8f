/*
 * Manages named child views as a navigation history for one UI area. The name of the shown view is
 * kept in _currentViewName, and previously shown names are kept in _viewStack, most recent last. A
 * push records the current view and shows a new one, and a pop hides the current view and shows
 * the last recorded name again. Each stack registers itself by id in a static map during Awake so
 * Find can reach it, and the default view is pushed on the first Start, push or pop.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace USharp.UI
{
    public enum PushMode
    {
        Replace,
        Additive,
    }

    public class UIStack : MonoBehaviour
    {
        /// <summary>
        /// Filled in Awake and emptied in OnDestroy; two live stacks with the same id make Add
        /// throw ArgumentException.
        /// </summary>
        static Dictionary<string, UIStack> _stackMap = new Dictionary<string, UIStack>();

        public static UIStack Find(string stackID)
        {
            if (_stackMap.ContainsKey(stackID))
            {
                return _stackMap[stackID];
            }
            return null;
        }

        [SerializeField]
        string _id = Guid.NewGuid().ToString();
        string _currentViewName;
        [SerializeField]
        string _defaultViewName;
        bool _initialized = false;
        List<string> _viewStack = new List<string>();
        void Awake()
        {
            _stackMap.Add(_id, this);
        }

        void OnDestroy()
        {
            _stackMap.Remove(_id);
        }

        void Start()
        {
            InitializeIfNot();
        }

        /// <summary>
        /// Called from Start, PushView and PopView, so whichever runs first pushes the default
        /// view, and that happens only once.
        /// </summary>
        void InitializeIfNot()
        {
            if (!_initialized )
            {
                // The flag is set before PushView, which calls back into this method; setting it
                // later would start an endless recursion.
                _initialized = true;
                PushView(_defaultViewName,  PushMode.Additive);
            }
        }

        /// <summary>
        /// 获取指定名字的View对象 
        /// </summary>
        /// <param name="viewName"></param>
        /// <returns></returns>
        public UIView FindView(string viewName)
        {
            // transform.Find only looks at direct children, or at a path separated by slashes, so
            // a view must be a child named exactly as requested.
            var view = transform.Find(viewName);
            if(view == null)
            {
                throw new Exception("Can not find view by name = " + viewName);
            }
            return view.GetComponent<UIView>();
        }

        public bool RemoveViewInStack(string viewName)
        {
            return _viewStack.Remove(viewName);
        }

        /// <summary>
        /// 0 means the current view, positive numbers count back from the most recent entry, and
        /// negative numbers count from the oldest; for example, with [A, B, C] and current D: 0
        /// gives D, 1 gives C, 3 gives A, -1 gives A and -3 gives C.
        /// </summary>
        public string GetViewName(int index)
        {
            if(index == 0)
            {
                return _currentViewName;
            }
            else if(index > 0)
            {
                return _viewStack[_viewStack.Count - index];
            }
            else
            {
                index = Mathf.Abs(index) - 1;
                return _viewStack[index];
            }
        }

        public bool hasPreView
        {
            get
            {
                return _viewStack.Count > 0;
            }
        }

        public bool hasCurrentView
        {
            get
            {
                // The current view counts only when a name is set and a child with that name still
                // exists.
                if (_currentViewName == null) return false;
                if (!IsViewLoaded(_currentViewName)) return false;
                return true;
            }
        }

        public bool IsViewLoaded(string viewName)
        {
            return transform.Find(viewName) != null;
        }

        public void PushView(string viewName,PushMode mode)
        {
            InitializeIfNot();
            if (mode == PushMode.Replace)
            {
                // 如果是Replace, 就把当前压入到栈顶，隐藏
                if (hasCurrentView)
                {
                    this.currentView.Hide();
                    _viewStack.Add(_currentViewName);
                }
            }
            else if(mode == PushMode.Additive)
            {
                // 如果是Additive，就直接压入
                if (hasCurrentView)
                {
                    // Unlike Replace, the previous view is recorded but not hidden, so it stays
                    // visible beneath the new one.
                    _viewStack.Add(_currentViewName);
                }
            }
            
            var view = FindView(viewName);
            _currentViewName = viewName;
            view.Show();
            Debug.Log("Show == >"+ viewName);
        }

        public UIView currentView
        {
            get
            {
                return FindView(_currentViewName);
            }
        }

        public string PopView()
        {
            InitializeIfNot();
            // The view is hidden first, and then OnPopup is sent to its components through
            // SendMessage, so an object with no receiver does not raise an error.
            this.currentView.Hide();
            this.currentView.SendMessage("OnPopup", SendMessageOptions.DontRequireReceiver);
            Debug.LogFormat("Pop View, hasPre = {0}", hasPreView);
            if (hasPreView)
            {
                // For example, with [A, B] and current C, the pop hides C, shows B and leaves [A].
                string preViewName = GetViewName(1);
                _viewStack.RemoveAt(_viewStack.Count - 1);
                _currentViewName = preViewName;
                Debug.Log("PreView = " + preViewName);
                FindView(preViewName).Show();
                return preViewName;
            }
            // With no previous view, _currentViewName still names the view that was just hidden.
            return null;
        }
    }
}
