/*
 * Shows one tutorial panel by index and dismisses it when the player gives the matching input;
 * _currentTutorial is -1 while none is shown.
 */
using System.Collections.Generic;
using UnityEngine;

public class TutorialInfo : MonoBehaviour {
	public List<GameObject> TutorialChilds;

	CarController _car;
	int _currentTutorial = -1;

	void Start() {
		_car = FindObjectOfType<CarController>();
	}

	public void HideTutorial(int id) {
		// A call for a tutorial that is not the one showing is ignored. Hiding also closes the
		// popup and sets Time.timeScale back to 1.
		if (id != _currentTutorial) {return;}
		TutorialChilds[_currentTutorial].SetActive(false);
		_currentTutorial = -1;
		GetComponent<Ricimi.Popup>().Close();
		Time.timeScale = 1f;
	}

	public void ShowTutorial(int id) {
		// Disables the car's left and right buttons, then activates only the child at id. For
		// example, id 0 shows child 0 and hides all others.
		if (_car == null) {_car = FindObjectOfType<CarController>();}
		_car.Btn_RightDeactivate();
		_car.Btn_LeftDeactivate();
		for (int i = 0; i < TutorialChilds.Count; i++) {
			TutorialChilds[i].SetActive(i == id);
		}
		_currentTutorial = id;
	}

	void Update() {
		if (_currentTutorial > -1) {
			// Tutorial 1 closes on a horizontal axis of 0.4 or more, the left arrow key, or the
			// Left button. Tutorial 0 closes on -0.4 or less, the right arrow key, or the Right
			// button.
			if (_currentTutorial == 1) {
				if (TutorialChilds[1].activeSelf ) {
					if (Input.GetAxisRaw("Horizontal") >= 0.4f || Input.GetKey(KeyCode.LeftArrow) || Input.GetButton("Left")) {
						HideTutorial(1);
					}
				}
			} else if (_currentTutorial == 0) {
				if (TutorialChilds[0].activeSelf) {
					if (Input.GetAxisRaw("Horizontal") <= -0.4f || Input.GetKey(KeyCode.RightArrow) || Input.GetButton("Right")) {
						HideTutorial(0);
					}
				}
			}
		}
	}
}
