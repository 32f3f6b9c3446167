/*
 * Each frame after other updates, moves this object onto the path-follow transform of the
 * player-one car, which is found once at start among objects tagged "Car".
 */
using UnityEngine;

public class Cam_Follow : MonoBehaviour
{
    private Transform _transform;
    private Vector3 _velocity = Vector3.zero;
    private CarPathFollow _pathFollow;
    private Transform _target;
					
    void Start()
    {
		_transform = transform;
        var cars = GameObject.FindGameObjectsWithTag("Car");
		foreach(var c in cars){
			var controller = c.GetComponent<CarController>();
			// The first match wins.
			if(controller != null && controller.playerNumber == 1){
				_pathFollow = controller.carPathFollow;
				_target = _pathFollow.transform;
				break;
			}
		}
    }

    void LateUpdate()
    {
		// With no player-one car found, the object stays where it is.
		if(_target == null){
			return;
		}
        _transform.localPosition = _target.position;
    }
}
