using UnityEngine;
using UnityStandardAssets.Utility;

/// <summary>
/// Keeps this transform on Circuit at the point nearest Car, facing along the path: the camera's
/// target and where a rewind puts the car back. The point goes on from segment to segment as the car
/// drives.
/// </summary>
public class CarPathFollow : MonoBehaviour
{
    public CarController Car;
    public WaypointCircuit Circuit;

    private Transform[] _points;
    private int _segment;

    private void Start()
    {
        _points = Circuit.Waypoints;
        ResetLap();
    }

    private void Update()
    {
        int previous = (_segment + _points.Length - 1) % _points.Length;
        float t = Project(_segment);
        if (t > 1f)
        {
            _segment = (_segment + 1) % _points.Length;
        }
        else if (t < 0f && Project(previous) < 1f)
        {
            _segment = previous;
        }
        Place(_segment);
    }

    /// <summary>
    /// Starts again from the segment nearest the car (after the car went back to the start).
    /// </summary>
    public void ResetLap()
    {
        float best = float.MaxValue;
        for (int i = 0; i < _points.Length; i++)
        {
            Place(i);
            float distance = Vector3.Distance(transform.position, Car.transform.position);
            if (distance < best)
            {
                best = distance;
                _segment = i;
            }
        }
        Place(_segment);
    }

    public Vector3 GetNearestPosition()
    {
        return transform.position;
    }

    public Quaternion GetNearestRotation()
    {
        return transform.rotation;
    }

    /// <summary>
    /// Where the car lies along segment i: 0 at its first waypoint, 1 at the next.
    /// </summary>
    private float Project(int i)
    {
        Vector3 a = _points[i].position;
        Vector3 ab = _points[(i + 1) % _points.Length].position - a;
        return Vector3.Dot(Car.transform.position - a, ab) / Vector3.Dot(ab, ab);
    }

    private void Place(int i)
    {
        Vector3 a = _points[i].position;
        Vector3 b = _points[(i + 1) % _points.Length].position;
        transform.position = Vector3.Lerp(a, b, Project(i));
        transform.rotation = Quaternion.LookRotation(b - a, Vector3.up);
    }
}
