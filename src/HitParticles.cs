/*
 * Keeps a fixed ring of ten inactive copies of this particle system and reuses them in turn to
 * show hit effects; CreatePool must run before EmitHitParticles.
 */
using System.Collections.Generic;
using UnityEngine;



public class HitParticles : MonoBehaviour
{

	const int Poolsize = 10;

	List<ParticleSystem> _pool;

	int _poolCounter = 0;

	Vector3 _lastShootPosition = Vector3.zero;


	public void CreatePool()
	{
		ParticleSystem p = GetComponent<ParticleSystem>();

		_pool = new List<ParticleSystem>(Poolsize);

		for(int i = 0; i < Poolsize; i++)
		{
			GameObject o = Instantiate(p.gameObject, p.transform.position, p.transform.rotation, p.transform.parent);
			ParticleSystem copy = o.GetComponent<ParticleSystem>();
			copy.gameObject.SetActive(false);

			_pool.Add(copy);
		}
	}

	public void EmitHitParticles(Vector3 point, float force, Vector3 direction)
	{
		if(Vector3.Distance(point, _lastShootPosition) < 0.5f) return; // Less spammy smokescreen

		ParticleSystem p = _pool[_poolCounter];
		Transform t = p.transform;
		t.parent = TrackController.Instance.Root;
		t.position = point;
		t.LookAt(point + direction);

		p.gameObject.SetActive(true);

		ParticleSystem.EmissionModule em = p.emission;
		ParticleSystem.MainModule main = p.main;
		// Particle count grows with force, and the emission rate matches it: force 4.7 casts to 4,
		// giving 7.
		main.maxParticles = 3+(int)force;
		em.rateOverTimeMultiplier = main.maxParticles;

		// Clear drops particles left over from this copy's previous use before it replays.
		p.Clear();
		p.Play();

		// Wraps after the tenth copy, so the oldest effect is restarted.
		_poolCounter++;
		if(_poolCounter >= Poolsize)
		{
			_poolCounter = 0;
		}

		_lastShootPosition = point;
	}


}
