using UnityEngine;
using UnityStandardAssets.Utility;

/// <summary>
/// Every car has one; enabled only on AI cars, which then accelerate by themselves. Steers round
/// Circuit through the car's left/right buttons.
/// </summary>
public class CarAI : MonoBehaviour
{
    /// <summary>
    /// Steering is released within this many degrees of the next waypoint.
    /// </summary>
    private const float SteerDeadZone = 5f;

    /// <summary>
    /// Signed angle in degrees from the car's forward to the next waypoint, positive to the right.
    /// </summary>
    public float angle;
    public WaypointCircuit Circuit;

    private CarController _car;
    private Transform[] _waypoints;
    private int _next;

    private void Start()
    {
        _car = GetComponent<CarController>();
        _waypoints = Circuit.Waypoints;
    }

    private void FixedUpdate()
    {
        Vector3 target = _waypoints[_next].position;
        Vector3 from = _waypoints[(_next + _waypoints.Length - 1) % _waypoints.Length].position;
        // A waypoint is passed once the car is beyond it along the path.
        if (Vector3.Dot(transform.position - target, target - from) > 0f)
        {
            _next = (_next + 1) % _waypoints.Length;
            target = _waypoints[_next].position;
        }

        Vector3 local = transform.InverseTransformPoint(target);
        local.y = 0f;
        angle = Vector3.Angle(Vector3.forward, local) * (local.x < 0f ? -1f : 1f);
        _car.Btn_LeftDeactivate();
        _car.Btn_RightDeactivate();
        if (angle > SteerDeadZone)
        {
            _car.Btn_RightActivate();
        }
        else if (angle < -SteerDeadZone)
        {
            _car.Btn_LeftActivate();
        }
    }

    /// <summary>
    /// Each difficulty step adds 0.1 to the car's top speed. The menu that holds the difficulty is
    /// hidden while a level loads, which reads as 0.
    /// </summary>
    public void SetupAIDifficulty()
    {
        var menu = FindObjectOfType<MainController>();
        GetComponent<CarController>().offsetSpeedDifficultyManager = menu == null ? 0f : 0.1f * menu.SelectedDifficulty;
    }
}
