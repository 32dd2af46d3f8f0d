// Stand-in for UnityEngine.Camera and Light (Unity's engine is not available here): enabled
// state, the main camera, a camera's target texture and a light's colour; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField]
        RenderTexture targetTextureValue;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    foreach (Camera camera in go.GetComponents<Camera>())
                    {
                        if (camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public RenderTexture targetTexture
        {
            get { return targetTextureValue; }
            set { targetTextureValue = value; }
        }
    }

    public class Light : Behaviour
    {
        [SerializeField]
        Color colorValue = Color.white;

        public Color color
        {
            get { return colorValue; }
            set { colorValue = value; }
        }
    }
}
