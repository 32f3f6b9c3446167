/*
 * Sets the emission rate of the ParticleSystem on this object from a distance value, emitting only
 * while the distance is strictly between -1 and 0.35 and zeroing it otherwise. The timer methods
 * ramp toward the inspector rate and store the result in _emissionRate, which UpdateParticles then
 * reuses unchanged.
 */
using UnityEngine;

public class CarParticles : MonoBehaviour
{

	void Start ()
	{
		_boardSmoke = GetComponent<ParticleSystem>();

        _boardSmokeEmission = _boardSmoke.emission;
        // Read before the rate is zeroed, so the inspector value is kept as the full target rate.
        _emissionRate = _boardSmokeEmission.rateOverTimeMultiplier;
		_boardSmokeEmission.rateOverTimeMultiplier = 0; //for now disable it, might be generated in code.
        _targetEmission = _emissionRate;


	}

    public bool IsDrifingParticle;
    public bool IsSnow;

    public void UpdateSnowParticles(float distance, float timer)
    {
    
        if (distance > -1 && distance < 0.35f)
        {

            // Ramps linearly and caps at the target: with a target of 10 and a timer of 0.4 this
            // gives min(6, 10) = 6, and the full rate is reached once the timer is 2/3 or more.
            _emissionRate = Mathf.Min(1.5f * timer * _targetEmission, _targetEmission);
            _boardSmokeEmission.rateOverTimeMultiplier = _emissionRate;
        }
        else
        {
            _boardSmokeEmission.rateOverTimeMultiplier = 0;
        }
    }
    public void UpdateParticlesWithTimer(float distance, float timer)
    {

        if (distance > -1 && distance < 0.35f)
        {

            _emissionRate = Mathf.Min(1.5f * timer * _targetEmission, _targetEmission);
            _boardSmokeEmission.rateOverTimeMultiplier = _emissionRate;
        }
        else
        {
            _boardSmokeEmission.rateOverTimeMultiplier = 0;
        }
    }

    public void UpdateParticles(float distance, Tags.TAG groundTag)
    {
        if (distance > -1 && distance < 0.35f)
        {

            // Uses whatever the last ramp left, or the full inspector rate if no timer method has
            // run yet.
            _boardSmokeEmission.rateOverTimeMultiplier = _emissionRate;
        }
        else
        {
            _boardSmokeEmission.rateOverTimeMultiplier = 0;
        }
    }
    private ParticleSystem _boardSmoke;
    private ParticleSystem.EmissionModule _boardSmokeEmission;

    private float _emissionRate;
    private float _targetEmission;

    
}
