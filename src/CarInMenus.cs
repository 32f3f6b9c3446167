/*
 * Shows one car model in menus by enabling only the matching child of RootTransform, and can
 * follow CarModifier's current car each frame.
 */
using UnityEngine;

public class CarInMenus : MonoBehaviour
{
	public Transform RootTransform;

	public bool AutoUpdate;

	private int _currentId;

	private void Start()
	{
		if (AutoUpdate)
		{
			// -1 matches no car id, so the first Update always refreshes the model.
			_currentId = -1;
		}
	}

	private void Update()
	{
		if (!AutoUpdate || _currentId == CarModifier.Instance.CurrentCarId)
		{
			return;
		}

		_currentId = CarModifier.Instance.CurrentCarId;
		UpdateCar(_currentId);
	}

	public void UpdateCar(int index)
	{
		int i = 0;
		foreach (Transform child in RootTransform)
		{
			// An index past the last child hides every child.
			child.gameObject.SetActive(i == index);
			i++;
		}
	}
}
