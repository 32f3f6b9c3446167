/*
 * Drives a popup that offers one car for purchase. OpenPopUp stores the car id that ButtonBuy and
 * BuyCompleted later use, so it must run first. BuyCompleted and CloseButton both close the popup
 * and resume the game, and they restart the run unless the race-over screen is showing.
 */
using Ricimi;
using UnityEngine;
using UnityEngine.UI;

public class CarIapUi : MonoBehaviour
{
	public CarInMenus MenuCar;
	public Text PrizeText;
	private int _currentCarId;

	public void OpenPopUp(int carId)
	{
		_currentCarId = carId;
		PrizeText.text = UnityIAPManager.Instance.GetCarPrize(_currentCarId);
		MenuCar.UpdateCar(_currentCarId);
		GetComponent<Popup>().Open();

		// Integer halving rounds down, so 5 becomes 2 and 1 becomes 0.
		SaveGame.Instance.AdResets = SaveGame.Instance.AdResets / 2;
		// Resets the pending popup car id to -1, its initial value in CarModifier.
		CarModifier.Instance.ShowPopUpForCarId = -1;
	}

	public void ButtonBuy()
	{
		UnityIAPManager.Instance.BuyCar(_currentCarId);
	}

	public void BuyCompleted()
	{
		CustomAnalytics.Instance.CustomEvent("IAP_Car_From_PopUp");
		CarModifier.Instance.ChangeCar(_currentCarId);
		var carModifierUi = FindObjectOfType<CarModifierUi>();
		if (carModifierUi != null && MenuPopUpContainer.Instance.CarPopup.gameObject.activeSelf) carModifierUi.SetSelected(_currentCarId);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
		GetComponent<Popup>().Close();
		Main.Instance.ResumeGame(false);
		if (!UIController.Instance.ChallengeUi.RaceOverUi.gameObject.activeSelf)
		{
			UIController.Instance.ButtonRestart();
		}
	}

	public void CloseButton()
	{
		// Declining the offer switches the player back to car 0.
		CarModifier.Instance.ChangeCar(0);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.PopUp);
		GetComponent<Popup>().Close();
		Main.Instance.ResumeGame(false);
		if (!UIController.Instance.ChallengeUi.RaceOverUi.gameObject.activeSelf)
		{
			UIController.Instance.ButtonRestart();
		}
	}
}
