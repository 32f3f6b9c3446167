/*
 * Draws a translucent editor gizmo for the object's first collider, checking box, then mesh, then
 * capsule, as EmptyTile does, but leaves the object in place at runtime. A disabled collider draws
 * nothing. A capsule is shown as spheres along its axis.
 */
using UnityEngine;

public class GroundGizmos : MonoBehaviour
{
    public Color GizmoColor = new Color(0, 0, 1, 0.25f);

    void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        if (GetComponent<BoxCollider>() != null)
        {
            var c = this.GetComponent<BoxCollider>();
            if (!c.enabled)
                return;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.DrawCube(c.center, c.size);
        }
        else if (GetComponent<MeshCollider>() != null)
        {
            var c = GetComponent<MeshCollider>();
            if (!c.enabled)
                return;
            // Unlike the box branch, the mesh is scaled by localScale, so a parent's scale is not
            // applied to it.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);
            Gizmos.DrawMesh(c.sharedMesh);
        }
        else if (GetComponent<CapsuleCollider>() != null)
        {
            var c = GetComponent<CapsuleCollider>();
            if (!c.enabled)
                return;
            // Identity scale here, because the capsule's height, radius and centers are scaled by
            // lossyScale by hand below.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            float height = (c.direction == 1 ? transform.lossyScale.y : (c.direction == 0 ? transform.lossyScale.x : transform.lossyScale.z)) * c.height;
            float radius = (transform.lossyScale.x > transform.lossyScale.z ? transform.lossyScale.x : transform.lossyScale.z) * c.radius;
            // Height 2 with radius 0.5 gives ceil(4) = 4 > 2, so w runs 1..3 and spheres sit at
            // 0.5, 0 and -0.5 along the axis from the center.
            if ((Mathf.CeilToInt(height / radius)) > 2)
            {
                for (int w = 1; w < Mathf.CeilToInt(height / radius); w++)
                {
                    Vector3 pos = Vector3.Scale(transform.lossyScale, c.center);
                    if (c.direction == 1)
                    {
                        pos.y = pos.y + height * 0.5f;
                        pos.y = pos.y - w * radius;
                    }
                    else if (c.direction == 0)
                    {
                        pos.x = pos.x + height * 0.5f;
                        pos.x = pos.x - w * radius;
                    }
                    else if (c.direction == 2)
                    {
                        pos.z = pos.z + height * 0.5f;
                        pos.z = pos.z - w * radius;
                    }

                    Gizmos.DrawSphere(pos, radius);
                }
            }
            else
            {
                // Short capsules collapse to one sphere at the scaled center.
                Gizmos.DrawSphere(Vector3.Scale(transform.lossyScale, c.center), radius);
            }
        }
    }
}
