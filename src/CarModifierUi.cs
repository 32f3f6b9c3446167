/*
 * Builds one selectable row per car from a hidden template item and keeps each row's buttons and
 * overlays in step with the car's lock, star, sticker and ad-trial state. Start clones the rows,
 * registers their controls with the panel's input list and then calls OnEnable by hand. OnEnable
 * recounts stars and stickers, unlocks cars whose thresholds are now met, redraws every row
 * through SetContent and finishes with SetSelected. SetSelected reads the visibility that
 * SetContent left on each row, so it has to run after it. Update re-checks trial timers about once
 * per second of real time.
 */
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CarModifierUi : MonoBehaviour
{
	public CarItem CarRootItem;

	public Text UnlockAllPrize;

	public MenuPanel _panel;

	/// <summary>
	/// Index of the highlighted row; it is also passed to CarModifier.ChangeCar.
	/// </summary>
	private int _currentCarIndex;

	/// <summary>
	/// Parallel to CarModifier.Instance.Cars: entry i is the row for car i.
	/// </summary>
	private CarItem[] _carItems;

	/// <summary>
	/// Seconds of unscaled time since Update last ran its per-second check.
	/// </summary>
	private float _testDriveTimer;

	/// <summary>
	/// Set once the unlock-all price has been read from the IAP manager, so the text is written
	/// only once.
	/// </summary>
	private bool iapSet;

	private void Start()
	{
		_currentCarIndex = CarModifier.Instance.CurrentCarId;
		_carItems = new CarItem[CarModifier.Instance.Cars.Count];
		// Three input slots per row (select, test drive, buy) plus two more; for example, 4 cars
		// give 14 slots, 12 for rows and 2 for unlock-all and close.
		_panel.Inputs.InObjects = new GameObject[CarModifier.Instance.Cars.Count * 3 + 2];
		int starCount = SceneLoader.Instance.CalculateStarCount();
		// Sticker progress is the sum of dev stars in groups 0 and 1.
		int stickerCount = SceneLoader.Instance.CalculateGroupDevStars(0) + SceneLoader.Instance.CalculateGroupDevStars(1);
		int slot = 0;
		for (int i = 0; i < CarModifier.Instance.Cars.Count; i++)
		{
			Car car = CarModifier.Instance.Cars[i];
			// Each clone is parented beside the template, and the template itself is hidden
			// afterwards.
			GameObject clone = Object.Instantiate(CarRootItem.gameObject, CarRootItem.transform.parent);
			CarItem carItem = clone.GetComponent<CarItem>();
			// Shows only the child of RootTransform that matches this car's index, so each row
			// displays its own car.
			SetMainPart(carItem, i);
			carItem.CarId = i;
			SetContent(carItem, car, i, starCount, stickerCount);
			_panel.Inputs.InObjects[slot] = carItem.SelectButton;
			_panel.Inputs.InObjects[slot + 1] = carItem.TestDriveObject;
			_panel.Inputs.InObjects[slot + 2] = carItem.BuyButton;
			slot += 3;
			clone.SetActive(true);
			_carItems[i] = carItem;
		}
		// After the loop slot equals Cars.Count*3, so these two writes fill the last two slots of
		// the array.
		_panel.Inputs.InObjects[slot] = UnlockAllPrize.transform.parent.gameObject;
		slot++;
		_panel.Inputs.InObjects[slot] = _panel.Inputs.CloseAction.gameObject;
		SetSelected(_currentCarIndex);
		CarRootItem.gameObject.SetActive(false);
		// Buttons go to the input controller only when the panel is active and the car-select menu
		// is not already the current input menu.
		if (_panel.IsActive && CustomInputController.Instance != null && CustomInputController.Instance.GetCurrentMenu() != CustomInputController.InputMenu.CarSelect)
		{
			CustomInputController.Instance.SetCurrentButtons(_panel, 0);
		}
		// The first enable returned early because _carItems was still null, so the rows are
		// refreshed here.
		OnEnable();
	}

	/// <summary>
	/// Sets a row's overlays from the lock rules. A locked car shows buy and test-drive only when
	/// it has no star or sticker requirement, and test-drive also needs no trial running. For an
	/// unlocked car, only select is shown, and only when its star requirement is met.
	/// </summary>
	private static void SetContent(CarItem ci, Car car, int i, int starCount, int stickerCount)
	{
		if (car.IsLocked)
		{
			// The price stays empty when no IAP manager exists.
			ci.CarPrize.text = ((UnityIAPManager.Instance == null) ? string.Empty : UnityIAPManager.Instance.GetCarPrize(i));
			ci.BuyButton.SetActive(car.StarLockValue <= 0 && car.StickerLockValue <= 0);
			ci.LockedObject.SetActive(true);
			ci.SelectButton.SetActive(false);
			ci.TestDriveObject.SetActive(car.AdUnlockTimer <= 0f && car.StarLockValue <= 0 && car.StickerLockValue <= 0);
			ci.TestDriveRunningObject.SetActive(car.AdUnlockTimer > 0f);
			// A requirement is shown only while unmet, with "have/need" text; for example, 7 stars
			// against a value of 12 shows "7/12".
			ci.StarLockItem.SetActive(car.StarLockValue > starCount);
			ci.StickerLockItem.SetActive(car.StickerLockValue > stickerCount);
			if (ci.StarLockItem.activeSelf)
			{
				ci.StarLockItem.GetComponentInChildren<UnityEngine.UI.Text>().text = $"{starCount}/{car.StarLockValue}";
			}
			if (ci.StickerLockItem.activeSelf)
			{
				ci.StickerLockItem.GetComponentInChildren<UnityEngine.UI.Text>().text = $"{stickerCount}/{car.StickerLockValue}";
			}
			return;
		}
		ci.TestDriveObject.SetActive(false);
		ci.TestDriveRunningObject.SetActive(false);
		ci.BuyButton.SetActive(false);
		ci.LockedObject.SetActive(false);
		ci.SelectButton.SetActive(car.StarLockValue <= starCount);
		ci.StarLockItem.SetActive(false);
		ci.StickerLockItem.SetActive(false);
	}

	private void OnEnable()
	{
		UnlockAllPrize.gameObject.SetActive(false);
		Debug.Log("汽车修改界面=1=");
		// Start fills _carItems; the first enable runs before Start, which refreshes the items once
		// they exist.
		if (_carItems == null)
		{
			return;
		}
		Debug.Log("汽车修改界面=2=");
		// Starting at 1 means the next Update adds a positive delta, passes the greater-than-one
		// test and refreshes trial rows at once.
		_testDriveTimer = 1f;
		Debug.Log("汽车修改界面=3=");
		bool anyLocked = false;
		Debug.Log("汽车修改界面=4=");
		int starCount = SceneLoader.Instance.CalculateStarCount();
		Debug.Log("汽车修改界面=5=");
		int stickerCount = SceneLoader.Instance.CalculateGroupDevStars(0) + SceneLoader.Instance.CalculateGroupDevStars(1);
		Debug.Log("汽车修改界面=6=");
		for (int i = 0; i < CarModifier.Instance.Cars.Count; i++)
		{
			Car car = CarModifier.Instance.Cars[i];
			CarItem ci = _carItems[i];
			// Unlocks when either positive threshold is reached; for example, StarLockValue 12
			// with 12 stars unlocks. A threshold of 0 never unlocks a car here.
			if (car.IsLocked && ((car.StarLockValue > 0 && car.StarLockValue <= starCount) || (car.StickerLockValue > 0 && car.StickerLockValue <= stickerCount)))
			{
				CarModifier.Instance.UnlockCar(i);
			}
			SetContent(ci, car, i, starCount, stickerCount);
			if (!anyLocked && car.IsLocked)
			{
				anyLocked = car.IsLocked;
			}
		}
		Debug.Log("汽车修改界面=7=");
		// Reapplies the selection, because SetContent overwrote the select buttons.
		SetSelected(_currentCarIndex);
	}

	private void Update()
	{
		if (!iapSet && UnityIAPManager.Instance != null)
		{
			UnlockAllPrize.text = UnityIAPManager.Instance.GetUnlockAllPrize();
			iapSet = true;
		}
		_testDriveTimer += Time.unscaledDeltaTime;
		// Lets the rest run at most about once per second.
		if (!(_testDriveTimer > 1f))
		{
			return;
		}
		_testDriveTimer = 0f;
		for (int i = 0; i < _carItems.Length; i++)
		{
			if (CarModifier.Instance.Cars[i].AdUnlockTimer > 0f)
			{
				if (!_carItems[i].TestDriveRunningObject.activeSelf)
				{
					_carItems[i].TestDriveRunningObject.SetActive(true);
					_carItems[i].TestDriveObject.SetActive(false);
				}
				_carItems[i].TestDriveTimerText.text = Utils.FormatMinutesLeft(CarModifier.Instance.Cars[i].AdUnlockTimer);
			}
			else if (CarModifier.Instance.Cars[i].AdUnlockTimer < 0f && CarModifier.Instance.Cars[i].IsLocked && (_carItems[i].TestDriveRunningObject.activeSelf || _carItems[i].SelectedObject.activeSelf))
			{
				_carItems[i].TestDriveRunningObject.SetActive(false);
				_carItems[i].TestDriveObject.SetActive(true);
				if (_currentCarIndex == i)
				{
					SetSelected(0);
				}
				_carItems[i].SelectButton.SetActive(!CarModifier.Instance.Cars[i].IsLocked);
				_carItems[i].BuyButton.SetActive(CarModifier.Instance.Cars[i].IsLocked);
			}
		}
	}

	/// <summary>
	/// Changes the active car, then redraws each row's selection state. A row with a running trial
	/// hides its lock and buy overlays. Any other row shows select only when no buy button, star
	/// lock or sticker lock is visible and it is not the current row.
	/// </summary>
	public void SetSelected(int index)
	{
		_currentCarIndex = index;
		CarModifier.Instance.ChangeCar(index);
		for (int i = 0; i < _carItems.Length; i++)
		{
			if (CarModifier.Instance.Cars[i].AdUnlockTimer > 0f)
			{
				_carItems[i].LockedObject.SetActive(false);
				_carItems[i].BuyButton.SetActive(false);
				_carItems[i].SelectButton.SetActive(i != _currentCarIndex);
			}
			else
			{
				_carItems[i].LockedObject.SetActive(CarModifier.Instance.Cars[i].IsLocked);
				_carItems[i].SelectButton.SetActive(!_carItems[i].BuyButton.activeSelf && !_carItems[i].StarLockItem.activeSelf && !_carItems[i].StickerLockItem.activeSelf && i != _currentCarIndex);
			}
			_carItems[i].SelectedObject.SetActive(i == _currentCarIndex);
		}
	}

	public void ButtonPurhcaseAllCars()
	{
		UnityIAPManager.Instance.BuyAllCars();
		Debug.Log("解锁所有按钮名字==" + EventSystem.current.currentSelectedGameObject.transform.parent.name);
	}

	public void PurhaseAllCompleted()
	{
		AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Selection);
		OnEnable();
	}

	public void PurchaseCar(int index)
	{
		AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
		// Redraws every row through OnEnable so the purchase shows at once.
		OnEnable();
	}

	/// <summary>
	/// For example, index 2 leaves only the third child active.
	/// </summary>
	private static void SetMainPart(CarItem car, int index)
	{
		int childIndex = 0;
		foreach (Transform child in car.RootTransform)
		{
			child.gameObject.SetActive(childIndex == index);
			childIndex++;
		}
	}
}
