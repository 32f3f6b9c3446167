// Stand-in for Unity Standard Assets (UnityStandardAssets.Utility.WaypointCircuit) with this project's PlayerId; waypoints are its children in order.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Utility
{
    public class WaypointCircuit : MonoBehaviour
    {
        public int PlayerId;

        public Transform[] Waypoints
        {
            get
            {
                var points = new List<Transform>();
                foreach (Transform child in transform)
                {
                    points.Add(child);
                }
                return points.ToArray();
            }
        }
    }
}
