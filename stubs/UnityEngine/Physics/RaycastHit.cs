// Stand-in for UnityEngine.RaycastHit (Unity's engine is not available here): what a physics query hit.
namespace UnityEngine
{
    public struct RaycastHit
    {
        Collider m_Collider;
        Vector3 m_Point;
        float m_Distance;

        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Distance = distance;
        }

        public Collider collider
        {
            get { return m_Collider; }
        }

        public Vector3 point
        {
            get { return m_Point; }
        }

        public float distance
        {
            get { return m_Distance; }
        }

        public Transform transform
        {
            // Unity prefers an attached Rigidbody's transform; this stub gives only the
            // collider's.
            get { return m_Collider != null ? m_Collider.transform : null; }
        }
    }
}
