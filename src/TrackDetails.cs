/*
 * Holds a per-track speed value set on the component.
 */
using UnityEngine;

public class TrackDetails : MonoBehaviour
{
    public float SpeedValue;

}
