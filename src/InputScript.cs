/*
 * Turns screen input into game actions. A pointer down raises the assigned UnityEvent, but only
 * while this component is enabled. Each drag frame turns the plane by the negated horizontal
 * delta, so dragging right passes a negative value.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class InputScript : MonoBehaviour, IPointerDownHandler, IBeginDragHandler, IDragHandler, IEndDragHandler {
	public UnityEngine.Events.UnityEvent pointerDownEvent;
	[HideInInspector]
	public bool rightTurnIsActive = false;
	[HideInInspector]
	public bool leftTurnIsActive = false;
	float previousDragX;
	bool swipingActive = false;
	// Use this for initialization
	void Awake () {
	}
	public void OnPointerDown(PointerEventData eventData) {
		if (!enabled) {
			return;
		}
		pointerDownEvent.Invoke ();
	}
	void StartRotation (bool toRight = true) {
	}

	public void OnDrag(PointerEventData eventData) {
		PaperplaneController.instance.Turn (-eventData.delta.x);
	}
	public void OnBeginDrag(PointerEventData eventData) {
	}
	public void OnEndDrag(PointerEventData eventData) {
		// swipingActive is only cleared here and is not read in this class.
		swipingActive = false;
	}
}
