/*
 * A menu entry for one car whose buttons act on its CarId: selecting goes through CarModifierUi,
 * buying through UnityIAPManager and test drives through MenuPopUpContainer.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public class CarItem : MonoBehaviour
{
	public Text CarPrize;
	public Text TestDriveTimerText;
	public int CarId;
	public GameObject LockedObject, NormalObject, SelectedObject, TestDriveObject, TestDriveRunningObject, BuyButton, SelectButton, StarLockItem, StickerLockItem;
	public Transform RootTransform;

	public void ButtonSelect()
	{
		FindObjectOfType<CarModifierUi>().SetSelected(CarId);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Selection);
	}

	public void ButtonBuy()
	{
		UnityIAPManager.Instance.BuyCar(CarId);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Selection);
	}

	public void ButtonTestDrive()
	{
		MenuPopUpContainer.Instance.OpenTestDrivePopUp(CarId);
	}
}
