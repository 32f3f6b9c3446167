/*
 * Shows the in-race car by activating the RootTransform child whose position equals
 * CarModifier.CurrentCarId; CarModifier calls UpdateCar after every switch.
 */
using UnityEngine;

public class CarIngameModifier : MonoBehaviour
{
	public Transform RootTransform;

	private int _currentCarIndex;

	private void Start()
	{
		UpdateCar();
	}

	private void SetMainPart()
	{
		int i = 0;
		foreach (Transform child in RootTransform)
		{
			child.gameObject.SetActive(i == _currentCarIndex);
			i++;
		}
	}

	public void UpdateCar()
	{
		_currentCarIndex = CarModifier.Instance.CurrentCarId;
		SetMainPart();
	}
}
