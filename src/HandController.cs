/*
 * Holds the hand's camera anchor points and the plane it grips. StartHoldingPlane parents the
 * plane to the hand and fires the THROW animation trigger. ThrowPlane detaches it so it moves on
 * its own.
 */
using UnityEngine;


public class HandController : MonoBehaviour {
	public static HandController instance;
	public Animator anim;
	public Camera mainCamera;
	public Transform plane;
	public Transform holdingHand;
	public Transform positionPoint_1;
	public Transform positionPoint_2;
	public Transform positionPoint_3;
	// Use this for initialization
	void Awake () {
		if (instance == null) {
			instance = this;
		}
	}
	void Start () {
	}

	public void StartHoldingPlane() {
		plane.SetParent (holdingHand);
		anim.SetTrigger ("THROW");
	}

	public void ThrowPlane() {
		plane.SetParent (null);
	}
}
