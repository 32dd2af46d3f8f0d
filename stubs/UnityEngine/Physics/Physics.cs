// PLACEHOLDER (to be replaced by the physics stand-in)
namespace UnityEngine
{
    public static class Physics
    {
        internal static void UpdateTriggers() { }
    }
}
