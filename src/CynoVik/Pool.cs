/*
 * Object pool: allocate hands out a free element or asks onRequestNewElement for a new one and
 * tracks it as busy, while Recycle and RecycleAll move busy elements back to the free list, firing
 * the matching hooks.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace CynoVik {
	public class Pool<T> {
		private List<T> _freeElements = new List<T>();
		private HashSet<T> _busySet = new HashSet<T>();

		public Func<T> onRequestNewElement;

		public Action<T> onElementRecycled;
		public Action<T> onElementAllocate;

		public Pool() {
		}

		public T allocate() {
			T rtn = default(T);
			// Null entries at the front of the free list are dropped until a non-null one is
			// found.
			while (_freeElements.Count > 0) {
				rtn = _freeElements[0];
				_freeElements.RemoveAt(0);
				if (rtn != null) {
					break;
				}
			}
			if (rtn == null && _freeElements.Count == 0) {
				rtn = onRequestNewElement();
			}
			_busySet.Add(rtn);
			if (onElementAllocate != null) {
				onElementAllocate(rtn);
			}
			return rtn;
		}

		public void Recycle(T e) {
			// Only currently busy elements can be recycled, so recycling one twice throws.
			if (!_busySet.Contains(e)) {
				throw new System.Exception("This element is not belong to this pool, or it has been recycled.");
			}
			_busySet.Remove(e);
			_freeElements.Add(e);
			if (onElementRecycled != null) {
				onElementRecycled(e);
			}
		}

		public void RecycleAll() {
			foreach (T e in _busySet) {
				_freeElements.Add(e);
				if (onElementRecycled != null) {
					onElementRecycled(e);
				}
			}
			_busySet.Clear();
		}
	}
}
