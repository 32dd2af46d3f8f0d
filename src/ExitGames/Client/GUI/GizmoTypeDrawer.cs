/*
 * Draws one editor gizmo of the given shape, color and size at a point.
 */
using UnityEngine;


namespace ExitGames.Client.GUI
{
    /// <summary>
    /// Used by MonoBehaviours to draw simple gizmos in the editors.
    /// </summary>
    public class GizmoTypeDrawer
    {
        public static void Draw(Vector3 center, GizmoType type, Color color, float size)
        {
            Gizmos.color = color;

            // Gizmos.color is set first because the shape calls use it; a type not matched below
            // draws nothing.
            switch (type)
            {
                case GizmoType.Cube:
                    Gizmos.DrawCube(center, Vector3.one*size);
                    break;
                case GizmoType.Sphere:
                    // Spheres take a radius, so halving size makes the sphere's diameter equal the
                    // cube's edge.
                    Gizmos.DrawSphere(center, size*0.5f);
                    break;
                case GizmoType.WireCube:
                    Gizmos.DrawWireCube(center, Vector3.one*size);
                    break;
                case GizmoType.WireSphere:
                    Gizmos.DrawWireSphere(center, size*0.5f);
                    break;
            }
        }
    }
}
