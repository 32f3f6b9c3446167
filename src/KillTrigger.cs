/*
 * Kills the player car when a Car-tagged collider enters, skipping rewinds and finished races;
 * Reset rearms it.
 */
using UnityEngine;

public class KillTrigger : ResetObject
{

	private bool _used = false;
	private CarController _player;

	void Start()
	{
		_player = FindObjectOfType<CarController>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(_used == true || UIController.Instance.Rewind == true || TrackController.Instance.RaceOver == true || other.CompareTag("Car") == false) return;

		// Guards against repeat kills.
		_used = true;
		_player.KillCar();
	}

	public override void Reset()
	{
		_used = false;
	}
}
