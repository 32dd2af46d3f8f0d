// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, TrailRenderer and
// UnityEngine.Rendering.ShadowCastingMode (Unity's engine is not available here): enabled state,
// shared and per-renderer materials, shadow and trail settings; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Unity also has TwoSided and ShadowsOnly; this stub keeps only Off and On, at Unity's values
    /// 0 and 1.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField]
        bool enabledValue = true;
        [SerializeField]
        Material[] materialsValue = new Material[0];
        [SerializeField]
        bool receiveShadowsValue = true;
        [SerializeField]
        ShadowCastingMode shadowCastingModeValue = ShadowCastingMode.On;

        public bool enabled
        {
            get { return enabledValue; }
            set { enabledValue = value; }
        }

        public bool receiveShadows
        {
            get { return receiveShadowsValue; }
            set { receiveShadowsValue = value; }
        }

        public ShadowCastingMode shadowCastingMode
        {
            get { return shadowCastingModeValue; }
            set { shadowCastingModeValue = value; }
        }

        public Material sharedMaterial
        {
            get { return materialsValue.Length > 0 ? materialsValue[0] : null; }
            set { SetFirst(value); }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materialsValue.Clone(); }
            set { materialsValue = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // As in Unity, the first read gives this renderer its own copy of the shared material.
        public Material material
        {
            get
            {
                if (materialsValue.Length == 0 || materialsValue[0] == null)
                {
                    return null;
                }
                materialsValue[0] = Own(materialsValue[0]);
                return materialsValue[0];
            }
            set { SetFirst(value); }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < materialsValue.Length; i++)
                {
                    if (materialsValue[i] != null)
                    {
                        materialsValue[i] = Own(materialsValue[i]);
                    }
                }
                return (Material[])materialsValue.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Own(Material shared)
        {
            if (shared.owner == this)
            {
                return shared;
            }
            Material copy = new Material(shared);
            copy.name = shared.name + " (Instance)";
            copy.owner = this;
            return copy;
        }

        void SetFirst(Material value)
        {
            if (materialsValue.Length == 0)
            {
                materialsValue = new Material[1];
            }
            materialsValue[0] = value;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField]
        float startWidthValue = 1f;
        [SerializeField]
        float endWidthValue = 1f;
        [SerializeField]
        float timeValue = 5f;

        public float startWidth
        {
            get { return startWidthValue; }
            set { startWidthValue = value; }
        }

        public float endWidth
        {
            get { return endWidthValue; }
            set { endWidthValue = value; }
        }

        public float time
        {
            get { return timeValue; }
            set { timeValue = value; }
        }

        /// <summary>Drops the trail's points; this stand-in keeps none.</summary>
        public void Clear()
        {
        }
    }
}
