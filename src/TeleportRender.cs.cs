using UnityEngine;

public class TeleportRender : MonoBehaviour {
    Transform mainCamera;
    protected void Awake() {
        mainCamera = Camera.main.transform;
        RenderTexture renderTexture = new RenderTexture (1024, 1024, 24);
        GetComponent<Camera>().targetTexture = renderTexture;
        transform.parent.GetComponent<Renderer>().material.mainTexture = renderTexture;
    }

    protected void Update() {
        transform.forward = transform.position - mainCamera.position;
    }
}
