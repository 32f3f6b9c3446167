/*
 * Draws a translucent filled cube and its wire outline in the Scene view, sized, rotated and
 * placed by this object's transform.
 */
using UnityEngine;

public class gizmosCube : MonoBehaviour
{
    public Color GizmoColor = new Color(0.0f, 0.9f, 1.0f, 0.5f);//สี

    //-----------------------
    private void OnDrawGizmos()
    {
        Gizmos.color = GizmoColor;
        Matrix4x4 localToWorldMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.localScale);//ขนาดของกล่อง
        Gizmos.matrix = localToWorldMatrix;

        // A unit cube at the origin is enough, since the gizmo matrix already applies the
        // transform.
        Gizmos.DrawCube(Vector3.zero, Vector3.one);//ตัน
        Gizmos.DrawWireCube(Vector3.zero, Vector3.one);//เส้น
    }
}//จบ class
