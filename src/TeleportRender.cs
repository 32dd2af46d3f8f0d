/*
 * Renders its camera into a new 1024×1024 texture shown on the parent's material, turns the camera
 * every frame to face away from the main camera, and destroys the texture when destroyed.
 */
using UnityEngine;

public class TeleportRender : MonoBehaviour {
    Transform mainCamera;
    RenderTexture renderTexture;
    protected void Awake() {
        mainCamera = Camera.main.transform;
        renderTexture = new RenderTexture (1024, 1024, 24);
        GetComponent<Camera>().targetTexture = renderTexture;
        transform.parent.GetComponent<Renderer>().material.mainTexture = renderTexture;
    }

    protected void OnDestroy() {
        Destroy(renderTexture);
    }

    protected void Update() {
        transform.forward = transform.position - mainCamera.position;
    }
}
