// Stand-in for UnityEngine.RenderSettings (Unity's engine is not available here): the skybox and
// fog settings, back to a new scene's defaults when the world is reset.
namespace UnityEngine
{
    public static class RenderSettings
    {
        static RenderSettings()
        {
            Engine.Resetting += SetDefaults;
            SetDefaults();
        }

        public static Material skybox { get; set; }

        public static Color fogColor { get; set; }

        public static float fogDensity { get; set; }

        static void SetDefaults()
        {
            skybox = new Material(Shader.Find("Skybox/Procedural")) { name = "Default-Skybox" };
            fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
            fogDensity = 0.01f;
        }
    }
}
