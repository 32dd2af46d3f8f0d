// Stand-in for UnityEngine.Collider, SphereCollider and CapsuleCollider (Unity's engine is not available here): shapes placed in world space by the transform.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField]
        bool enabledValue = true;
        [SerializeField]
        bool isTriggerValue;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public bool isTrigger
        {
            get { return isTriggerValue; }
            set { isTriggerValue = value; }
        }

        /// <summary>
        /// A bare Collider here is a zero-radius point at the transform's position, so its
        /// ClosestPoint gives that point for any query.
        /// </summary>
        internal virtual Physics.Shape WorldShape()
        {
            Vector3 p = transform.position;
            return new Physics.Shape { a = p, b = p };
        }

        // The collider's point nearest to position, or position itself inside it. A collider of no
        // primitive shape (the voxel map's) overrides it, and the physics meets it through it.
        public virtual Vector3 ClosestPoint(Vector3 position)
        {
            Physics.Shape s = WorldShape();
            Vector3 core = Physics.ClosestOnCore(s, position);
            return (position - core).magnitude <= s.radius ? position : core + (position - core).normalized * s.radius;
        }

        internal static float MaxAbs(float x, float y)
        {
            return Mathf.Max(Mathf.Abs(x), Mathf.Abs(y));
        }
    }

    /// <summary>
    /// Unity's SphereCollider also exposes center as a property; here the center is only a
    /// serialized field.
    /// </summary>
    public class SphereCollider : Collider
    {
        [SerializeField]
        Vector3 centerValue;
        [SerializeField]
        float radiusValue = 0.5f;

        public float radius
        {
            get { return radiusValue; }
            set { radiusValue = value; }
        }

        internal override Physics.Shape WorldShape()
        {
            Vector3 c = transform.TransformPoint(centerValue);
            Vector3 s = transform.lossyScale;
            return new Physics.Shape { a = c, b = c, radius = Mathf.Abs(radiusValue) * MaxAbs(s.x, MaxAbs(s.y, s.z)) };
        }
    }

    /// <summary>
    /// Unity's CapsuleCollider also exposes direction as a property; here the axis is only a
    /// serialized field.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField]
        Vector3 centerValue;
        [SerializeField]
        float radiusValue = 0.5f;
        [SerializeField]
        float heightValue = 2f;
        // The axis of the height: 0, 1, 2 for X, Y, Z.
        [SerializeField]
        int directionValue = 1;

        public Vector3 center
        {
            get { return centerValue; }
            set { centerValue = value; }
        }

        public float radius
        {
            get { return radiusValue; }
            set { radiusValue = value; }
        }

        public float height
        {
            get { return heightValue; }
            set { heightValue = value; }
        }

        internal override Physics.Shape WorldShape()
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis;
            float axisScale, radiusScale;
            if (directionValue == 0)
            {
                axis = Vector3.right;
                axisScale = Mathf.Abs(s.x);
                radiusScale = MaxAbs(s.y, s.z);
            }
            else if (directionValue == 2)
            {
                axis = Vector3.forward;
                axisScale = Mathf.Abs(s.z);
                radiusScale = MaxAbs(s.x, s.y);
            }
            else
            {
                axis = Vector3.up;
                axisScale = Mathf.Abs(s.y);
                radiusScale = MaxAbs(s.x, s.z);
            }
            float r = Mathf.Abs(radiusValue) * radiusScale;
            float half = Mathf.Max(Mathf.Abs(heightValue) * axisScale * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(centerValue);
            Vector3 offset = transform.rotation * axis * half;
            return new Physics.Shape { a = c - offset, b = c + offset, radius = r };
        }
    }
}
