/*
 * Works as a one-shot pickup that reacts to objects tagged "Car". A hit plays a sound, adds to the
 * collect count and enables the hit objects. After timeToReaction it swaps in the hide objects and
 * hides the renderers, and after timeToDisable it either shrinks or deactivates itself. Reset
 * restores the start transform and every flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Coin : ResetObject {

	//when hit
	public GameObject[] enableTheseOnHit;
	//hide
	public GameObject[] enableTheseOnHide;
	//renderers hidden after hit, shown again on reset
	public GameObject[] hideThese;
	
	public bool scaleHiding; // false = instantaction

	public float timeToReaction = 1f;
	public float timeToDisable = 2f;
	float timeFromHit = 0;
	
	Vector3 objectScale;
	bool hit;

	bool destroyEffects;
	
	
	private BoxCollider itemCollider;

	Vector3 _pos;
	Quaternion _rot;
	Vector3 _sca;

	void Start () 
	{
		// The starting transform is cached here so that Reset and ResetPosition can restore it.
		_sca = transform.localScale;
		_rot = transform.localRotation;
		_pos = transform.localPosition;
		objectScale = transform.localScale;
		itemCollider = GetComponent<BoxCollider>();
	}

	void Update()
	{
		//all logic is moved to hit, but this could be used to play sound between a specified time frame.
		if (!hit)
			return;
		
		timeFromHit += Time.deltaTime;
		if (timeFromHit > timeToReaction)
		{
			if(!destroyEffects)
				Effects();
			
			// Because this flag is set, Effects runs only once per hit even though Update keeps
			// passing this check.
			destroyEffects = true;
		}
		
		if (timeFromHit> timeToDisable)
		{
			if (scaleHiding)
			{
				// Each axis shrinks by one unit per second, so a scale of 1 drops below 0.01 in
				// about one second.
				objectScale.x -= Time.deltaTime;
				objectScale.y -= Time.deltaTime;
				objectScale.z -= Time.deltaTime;
		
				if (objectScale.x < 0.01f || objectScale.y < 0.01f || objectScale.z < 0.01f)
				{
					// Clearing the flag lets the check below deactivate the object in this same
					// frame.
					scaleHiding = false;
				}
				else
				{
					transform.localScale = objectScale;
				}
			}
			
			if (!scaleHiding)
			{		
				gameObject.SetActive(false);
			}
		}
	}

	void OnTriggerEnter(Collider collision) 
	{
        // Ignores repeat hits, hits during a rewind or after the race ends, and anything that is
        // not tagged "Car".
        if (hit || UIController.Instance.Rewind || TrackController.Instance.RaceOver || !collision.gameObject.CompareTag("Car"))
            return;

        hit = true;
	    AudioController.Instance.Play(AudioTag.AudioTagEffect.Coin);
        UIController.Instance.ChallengeUi.CollectModeAdd();

        HitEffects();
	}
	
	void HitEffects()
	{
		for (int i = 0; i < enableTheseOnHit.Length; i++)
		{
			enableTheseOnHit[i].SetActive(true);
		}
	}

	void Effects()
	{
		for (int i = 0; i < enableTheseOnHide.Length; i++)
		{
			enableTheseOnHide[i].SetActive(true);
		}

		for (int i = 0; i < hideThese.Length; i++)
		{
			hideThese[i].GetComponent<MeshRenderer>().enabled = false;
		}
	}
	

	public override void Reset()
	{
		// The object has to be active before StartCoroutine is called below, because Unity cannot
		// start a coroutine on an inactive GameObject.
		gameObject.SetActive(true);
			
		hit = false;
		destroyEffects = false;
		timeFromHit = 0;
		
		itemCollider.enabled = true;
		
		transform.localScale = _sca;
		objectScale = _sca;
		transform.localRotation = _rot;
		transform.localPosition = _pos;
		
		for (int i = 0; i < enableTheseOnHit.Length; i++)
		{
			enableTheseOnHit[i].SetActive(false);
		}
		
		for (int i = 0; i < enableTheseOnHide.Length; i++)
		{
			enableTheseOnHide[i].SetActive(false);
		}
		
		for (int i = 0; i < hideThese.Length; i++)
		{
			hideThese[i].GetComponent<MeshRenderer>().enabled = true;
		}
		
		// Applies the stored transform again about 0.1 seconds later.
		StartCoroutine(ResetPosition());
	}

	IEnumerator ResetPosition ()
	{
		float elapsed = 0;
		// The delta is read once, so the loop counts frames: a step of 0.02 needs about six
		// frames.
		float step = Time.deltaTime;
		while (elapsed <= 0.1f)
		{
			elapsed += step;
			yield return null;
		}

		transform.localScale = _sca;
		objectScale = _sca;
		transform.localRotation = _rot;
		transform.localPosition = _pos;
	}
}
