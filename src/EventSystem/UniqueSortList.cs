/*
 * Serializable array of MonoBehaviour references with no duplicates by instance ID, in which null
 * slots, including destroyed objects that Unity compares equal to null, are reused before the
 * array grows.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UniqueSortList<T> : IEnumerable<T> where T : MonoBehaviour {
	public T[] values;

	public IEnumerator<T> GetEnumerator() {
		foreach(T value in values) {
			if (value != null) {
				yield return value;
			}
		}
	}

	/// <summary>
	/// Adds every matching component under rootElement that is not already present, then trims
	/// trailing null slots, e.g. [A, null, B, null, null] becomes [A, null, B]; an array of only
	/// nulls becomes empty. Inner nulls stay, so the indices used by Get do not shift.
	/// </summary>
	public void Scan(MonoBehaviour rootElement) {
		if (values == null) {
			values = new T[0];
		}

		T[] newList = rootElement.GetComponentsInChildren<T>();
		foreach (T ev in newList) {
			if (!this.Contains(ev)) {
				this.Add(ev);
			}
		}

		if (values.Length > 0) {
			bool emptyFound = false;
			for (int i = values.Length - 1; i >= 0; i--) {
				if (!emptyFound && values[i] != null) {
					if (i != values.Length - 1) {
						T[] newValues = new T[i+1];
						for (int j = 0; j < newValues.Length; j++) {
							newValues[j] = values[j];
						}

						values = newValues;
					}
					emptyFound = true;
				}
			}

			if (!emptyFound) {
				values = new T[0];
			}
		}
	}

	/// <summary>
	/// Fills the first null slot or grows the array by one; values must be non-null, which Scan
	/// ensures.
	/// </summary>
	public void Add(T element) {
		int idx = -1;
		for(int i = 0; i < values.Length; i++) {
			if (values[i] == null) {
				idx = i;
				break;
			}
		}

		if (idx == -1) {
			T[] newValues = new T[values.Length + 1];
			for(int i = 0; i < values.Length; i++) {
				newValues[i] = values[i];
			}

			idx = values.Length;
			values = newValues;
		}

		Debug.Log(element?.ToString() + " registered");

		values[idx] = element;
	}

	public bool Contains(T element) {
		foreach(T value in values) {
			if (value != null && value.GetInstanceID() == element.GetInstanceID()) {
				return true;
			}
		}

		return false;
	}

	public T Get(int id) {
		if (id < 0 || id >= values.Length) {
			return null;
		}

		return values[id];
	}

	/// <summary>
	/// A placeholder is returned for null slots so that each string keeps the same index as Get.
	/// </summary>
	public string[] GetValues() {
		List<string> returnList = new List<string>();
		foreach(T value in values) {
			if (value == null) {
				returnList.Add("Invalid value");
			} else {
				returnList.Add(value.name);
			}
		}

		return returnList.ToArray();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return GetEnumerator();
    }
}
