/*
 * Popup that lets the player try a car after watching a rewarded video. OpenPopUp stores the car
 * id, shows that car and the no-ad timer, then opens. ButtonStartAd asks the current Android
 * activity to run "showVideo", passing this object's name. On completion (AdCompleted, or
 * RewardVideoCompleted with "1"), the car is put on trial, AdResets is cleared and the car is
 * selected: through the menu rows if the car popup is open, otherwise directly in-game.
 */
using Ricimi;
using UnityEngine;
using UnityEngine.UI;

public class CarTrialUi : MonoBehaviour
{
	public CarInMenus MenuCar;

	public Text NoAdTimerText;

	private int _currentCarId;

	public void OpenPopUp(int carId)
	{
		NoAdTimerText.text = Utils.FormatMinutesLeft(RemoteSettingLoader.NoAdTimer);
		_currentCarId = carId;
		MenuCar.UpdateCar(_currentCarId);
		GetComponent<Popup>().Open();
	}

	public void ButtonStartAd()
	{
		new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity").Call("showVideo", transform.name);
	}

	public void AdCompleted()
	{
		SaveGame.Instance.AdResets = 0;
		CarModifier.Instance.TrialCar(_currentCarId);
		CarModifierUi carModifierUi = FindObjectOfType<CarModifierUi>();
		if (carModifierUi != null && MenuPopUpContainer.Instance.CarPopup.gameObject.activeSelf)
		{
			carModifierUi.SetSelected(_currentCarId);
			CustomAnalytics.Instance.CustomEvent("AD_Trial_ForCar_Menu");
		}
		else if (UIController.Instance != null)
		{
			CarModifier.Instance.ChangeCar(_currentCarId);
			CustomAnalytics.Instance.CustomEvent("AD_Trial_ForCar_Ingame");
		}
		AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
		GetComponent<Popup>().Close();
	}

	public void RewardVideoCompleted(string str)
	{
		// Any other result string leaves the trial and the popup unchanged.
		if (str == "1")
		{
			SaveGame.Instance.AdResets = 0;
			CarModifier.Instance.TrialCar(_currentCarId);
			CarModifierUi carModifierUi = FindObjectOfType<CarModifierUi>();
			// With the car popup open, SetSelected also redraws the rows; otherwise ChangeCar is
			// called only when a UIController instance exists.
			if (carModifierUi != null && MenuPopUpContainer.Instance.CarPopup.gameObject.activeSelf)
			{
				carModifierUi.SetSelected(_currentCarId);
				CustomAnalytics.Instance.CustomEvent("AD_Trial_ForCar_Menu");
			}
			else if (UIController.Instance != null)
			{
				CarModifier.Instance.ChangeCar(_currentCarId);
				CustomAnalytics.Instance.CustomEvent("AD_Trial_ForCar_Ingame");
			}
			AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
			GetComponent<Popup>().Close();
		}
	}
}
