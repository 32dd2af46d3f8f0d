// Stand-in for UnityEngine.EventSystems.EventTrigger (Unity's engine is not available here): the
// scripts only destroy it, so it holds nothing.
namespace UnityEngine.EventSystems
{
    public class EventTrigger : MonoBehaviour
    {
    }
}
