using UnityEngine;

/// <summary>
/// Copies the main camera's facing each LateUpdate, after the camera has moved, so the object stays
/// parallel to the screen.
/// </summary>
public class LookAtCamera : MonoBehaviour {
	
	private Transform camTransform;
	private Camera currentCam;
	
	protected void LateUpdate() {
		
		// If we don't have a transform then we're'nt using a camera. 
		if (camTransform == null || Camera.main != currentCam) {
			currentCam = Camera.main;
			camTransform = null;
			// Only assign a transform if we actually have a camera
			if (currentCam != null) {
				camTransform = currentCam.transform;
			}
		}
		
		if (camTransform != null) {
			gameObject.transform.rotation = Quaternion.LookRotation (camTransform.forward);
		}
	}
}
