/*
 * Declares an enum that tells mouse pointer events apart from touch pointer events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

#pragma warning disable 1591

namespace Rewired.Integration.UnityUI { 
	public enum PointerEventType {
		Mouse,
		Touch
	}
}
