/*
 * Marks a placeholder that removes itself when play starts but still shows a translucent gizmo of
 * its collider in the editor. OnDrawGizmos checks for a box, then a mesh, then a capsule collider,
 * and draws only the first one found. If that collider is disabled, nothing is drawn. A capsule is
 * approximated by a row of spheres along its axis.
 */
using UnityEngine;

public class EmptyTile : MonoBehaviour
{
    public Color GizmoColor = new Color(0, 0, 1, 0.25f);

	private void Awake () 
    {
	    // Destroying in Awake removes the object when the scene loads in play mode, so the gizmo
	    // matters only while editing.
	    Destroy(this.gameObject);
	}

    void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        if (GetComponent<BoxCollider>() != null)
        {
            var c = this.GetComponent<BoxCollider>();
            if (!c.enabled)
                return;
            // Box and mesh use lossyScale, so both are drawn at world size under a scaled parent.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.DrawCube(c.center, c.size);
        }
        else if (GetComponent<MeshCollider>() != null)
        {
            var c = GetComponent<MeshCollider>();
            if (!c.enabled)
                return;
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.DrawMesh(c.sharedMesh);
        }
        else if (GetComponent<CapsuleCollider>() != null)
        {
            var c = GetComponent<CapsuleCollider>();
            if (!c.enabled)
                return;
            // Scale stays at one here because height, radius and sphere positions below are
            // multiplied by lossyScale by hand.
            Gizmos.matrix = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one);

            // Height uses the scale of the capsule's own axis (direction 0 = x, 1 = y, 2 = z); the
            // radius uses the larger of the x and z scales.
            float height = (c.direction == 1 ? transform.lossyScale.y : (c.direction == 0 ? transform.lossyScale.x : transform.lossyScale.z)) * c.height;
            float radius = (transform.lossyScale.x > transform.lossyScale.z ? transform.lossyScale.x : transform.lossyScale.z) * c.radius;
            // A capsule no taller than two radii draws as one sphere at its center. A longer one
            // draws spheres stepped one radius down from its top end: height 4 and radius 1 give w
            // = 1..3 and offsets 1, 0 and -1 from the center.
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
                Gizmos.DrawSphere(Vector3.Scale(transform.lossyScale, c.center), radius);
            }
        }
    }
}
