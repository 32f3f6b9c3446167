/*
 * Draws a sphere gizmo of radius _Size at this object, coloured by the PlayerId of a
 * WaypointCircuit on it or on a parent: 1 gives blue, 2 gives red, and any other value gives
 * yellow.
 */
using UnityEngine;
using UnityStandardAssets.Utility;

public class gizmosName : MonoBehaviour
{
    public float _Size = 0.25f;
    /// <summary>
    /// Kept as a field, so without a WaypointCircuit the sphere keeps the last colour chosen, or
    /// this orange-red on the first draw.
    /// </summary>
    Color cc = new Color(1.0f, 0.092f, 0.016f, 0.5f);
    private void OnDrawGizmos()
    {
        if (GetComponentInParent<WaypointCircuit>() != null)
        {
            int playerId = GetComponentInParent<WaypointCircuit>().PlayerId;

            switch (playerId)
            {
                case 1: { cc = Color.blue; } break;//player อยู่ที่ 1
                case 2: { cc = Color.red; } break;//player อยู่ที่ 2
                default: { cc = Color.yellow; } break;
            }
        }

        Gizmos.color = cc;
        Gizmos.DrawSphere(transform.position, _Size);
    }
}//จบ class
