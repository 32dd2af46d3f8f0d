/*
 * Spins this UI element clockwise by speed degrees on every fixed physics step.
 */
using UnityEngine;

public class RotateUI : MonoBehaviour {
	private RectTransform rectTransform;
	public float speed = 1;

	void Awake() {
		rectTransform = GetComponent<RectTransform>();
	}

	void FixedUpdate () {
		// Negated so a positive speed turns clockwise.
		rectTransform.Rotate( Vector3.forward * -speed );
	}
}
