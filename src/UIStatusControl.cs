/*
 * Keeps a set of named statuses, each with optional Enter and Leave UnityEvents. Assigning the
 * status property fires the Leave event of the old status and then the Enter event of the new one.
 * Statuses and their event entries are serialized as lists. After deserialization each list is
 * rebuilt into a dictionary, and every lookup at runtime goes through those dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using System.Linq;

public class UIStatusControl : MonoBehaviour, ISerializationCallbackReceiver
{
    [System.Serializable]
    public class StatusEventEntry
    {
        [SerializeField]
        StatusEventType _eventType;
        [SerializeField]
        UnityEvent       _event = new UnityEvent();
        [SerializeField]
        string      _targetStatus;

        public StatusEventEntry(StatusEventType type)
        {
            _eventType = type;
        }

        public StatusEventType eventType { get { return _eventType; } }
        public UnityEvent evt { get { return _event; } }
    }

    [System.Serializable]
    public class StatusTransition
    {
        [SerializeField]
        string _fromStatus;
        [SerializeField]
        string _toStatus;

        [SerializeField]
        UnityAction _event;
        public StatusTransition(string from,string to)
        {
            _fromStatus = from;
            _toStatus = to;
        }

        public string fromStatus { get { return _fromStatus; } }
        public string toStatus { get { return _toStatus; } }
    }

    public enum StatusEventType
    {
        Enter,
        Leave,
    }

    [System.Serializable]
    public class Status : ISerializationCallbackReceiver
    {
        [SerializeField]
        string _name;
        [SerializeField, System.Obsolete]
        UnityEvent  _event;

        [SerializeField]
        List<StatusEventEntry> _events = new List<StatusEventEntry>();
        /// <summary>
        /// Not serialized; OnAfterDeserialize refills it from _events, and EnsureEntry adds to both
        /// collections so they stay in step.
        /// </summary>
        Dictionary<StatusEventType, StatusEventEntry> _eventMap = new Dictionary<StatusEventType, StatusEventEntry>();
        public string name { get { return _name; } }
        public int eventCount { get { return _eventMap.Count; } }

        public bool Contains(StatusEventType type)
        {
            return _eventMap.ContainsKey(type);
        }

        /// <summary>
        /// Returns the existing entry for the type or creates one, so going through this method
        /// keeps at most one entry per event type.
        /// </summary>
        public StatusEventEntry EnsureEntry(StatusEventType type)
        {
            if (_eventMap.ContainsKey(type))
            {
                return _eventMap[type];
            }
            var entry = new StatusEventEntry(type);
            _events.Add(entry);
            _eventMap.Add(type, entry);
            return entry;
        }

        /// <summary>
        /// Indexes the map directly and throws KeyNotFoundException when the type has no entry,
        /// which is why InvokeEventByType checks Contains first.
        /// </summary>
        public StatusEventEntry GetEntry(StatusEventType type)
        {
            return _eventMap[type];
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if the serialized list holds two entries with
        /// the same event type.
        /// </summary>
        public void OnAfterDeserialize()
        {
            _eventMap.Clear();
            foreach (var eventEntry in _events)
            {
                _eventMap.Add(eventEntry.eventType, eventEntry);
            }
        }

        public void OnBeforeSerialize()
        {
        }
    }

    [SerializeField, HideInInspector]
    List<Status> _statusList;
    /// <summary>
    /// Not serialized, so it is null until the first assignment, and InvokeEventByType skips the
    /// Leave event for that null name.
    /// </summary>
    string _status;
    Dictionary<string,Status> _statusMap = new Dictionary<string, Status>();
    List<StatusTransition> _transitions = new List<StatusTransition>();

    public string status
    {
        get
        {
            return _status;
        }
        set
        {
            // An unknown name throws before anything changes, so the current status and its events
            // are left untouched.
            if (!_statusMap.ContainsKey(value))
            {
                throw new System.Exception("Cant find status:" + value);
            }
            // Assigning the current status again fires no events.
            if (_status == value) return;
            // _status is updated before the events run; for example, going from "Idle" to "Run"
            // means Idle's Leave handlers already read "Run".
            var lastStatus = _status;
            _status = value;
            InvokeEventByType(lastStatus, StatusEventType.Leave);
            InvokeEventByType(value, StatusEventType.Enter);
        }
    }

    StatusTransition AddTransition(string from,string to)
    {
        var tran = new StatusTransition(from, to);
        _transitions.Add(tran);
        return tran;
    }

    void InvokeEventByType(string statusName,StatusEventType type)
    {
        if (statusName == null) return;
        var status = _statusMap[statusName];
        if (!status.Contains(type)) return;
        var entry = status.GetEntry(type);
        entry.evt.Invoke();
    }

    public Status GetStatus(string statusName)
    {
        return _statusMap[statusName];
    }

    public string[] GetAllStatusNames()
    {
        return _statusMap.Keys.ToArray();
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException when two statuses share a name, so status names must
    /// be unique.
    /// </summary>
    public void OnAfterDeserialize()
    {
        _statusMap.Clear();
        foreach (var status in _statusList)
        {
            _statusMap.Add(status.name, status);
        }
    }

    public void OnBeforeSerialize()
    {
    }
}
