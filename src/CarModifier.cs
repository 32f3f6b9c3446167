/*
 * Holds the car list and the selected car, and persists each car's lock and driven flags through
 * GameDataController under keys such as "CSaveDetails3" and "TSaveDetails3". Awake loads those
 * flags and the saved selection before it publishes Instance. A trial sets a per-car timer that
 * Update counts down. When every timer has run out, the trial car id is handed to
 * ShowPopUpForCarId. ToJson and FromJson exchange lock states keyed by car name.
 */
using System;
using System.Collections.Generic;
using TapticPlugin;
using UnityEngine;

[Serializable]
public class Car
{
    public string CarName;
    public bool IsLocked;
    /// <summary>
    /// Set once a car is driven or trialed; only the first time raises SaveGame.TestDrive.
    /// </summary>
    [HideInInspector]
    public bool Drived;
    /// <summary>
    /// Seconds left on a trial; zero or less means no trial is running.
    /// </summary>
    [HideInInspector]
    public float AdUnlockTimer;
    public int StarLockValue;
    public int StickerLockValue;
}

public class CarModifier : MonoBehaviour
{
	private const string CharacterPrefix = "Character";
	public const string CharacterSavePrefix = "CSaveDetails";
	public const string TestSavePrefix = "TSaveDetails";

	public List<Car> Cars;

	[HideInInspector]
	public Car CurrentCar;

	[HideInInspector]
	public int CurrentCarId;

	private bool _allUnlocked;

	/// <summary>
	/// Index of the car under trial, or -1; the checks use &gt; 0, so car 0 never counts as a
	/// trial.
	/// </summary>
	private int _lastTrialCarId;

	[HideInInspector]
	public int ShowPopUpForCarId = -1;

	public static CarModifier Instance { get; private set; }

	private void Awake()
	{
		LoadCars();
		// Falls back to car 0 when no selection was saved.
		CurrentCarId = !GameDataController.Exists(CharacterPrefix) ? 0 : GameDataController.Load<int>(CharacterPrefix);
		_lastTrialCarId = -1;
		CurrentCar = Cars[CurrentCarId];
		_allUnlocked = false;
		Instance = this;
	}

	private void Update()
	{
		if (_allUnlocked)
		{
			return;
		}

		bool anyTimer = false;
		for (int i = 0; i < Cars.Count; i++)
		{
			if (Cars[i].AdUnlockTimer > 0)
			{
				// Unscaled time ignores Time.timeScale, so the trial keeps running while the game
				// is paused or slowed.
				Cars[i].AdUnlockTimer -= Time.unscaledDeltaTime;
				anyTimer = true;
			}
		}

		// Runs once after the last timer expires, because resetting _lastTrialCarId to -1 below
		// stops it from repeating.
		if (!anyTimer && _lastTrialCarId > 0)
		{
			ShowPopUpForCarId = _lastTrialCarId;
			if (UIController.Instance == null)
			{
				// Without a UIController, the trial car is swapped back to car 0 here.
				ChangeCar(0);
			}

			_lastTrialCarId = -1;
		}
	}

	public void ChangeCar(int currentCarIndex)
	{
		CurrentCarId = currentCarIndex;
		CurrentCar = Cars[CurrentCarId];

		// A locked car under trial is never saved as the selection, so the next launch loads the
		// last unlocked pick.
		if (!CurrentCar.IsLocked)
		{
			GameDataController.Save(CurrentCarId, CharacterPrefix);
		}

		if (SettingsController.Instance.Haptics)
		{
			TapticManager.Impact(ImpactFeedback.Light);
		}

		if (!CurrentCar.Drived)
		{
			SaveGame.Instance.TestDrive++;
			CurrentCar.Drived = true;
			// The key is the prefix plus the index, e.g. "TSaveDetails4" for car 4.
			GameDataController.Save(true, String.Format("{0}{1}", TestSavePrefix, currentCarIndex));
			SaveGame.Instance.SaveStats();
		}

		if (FindObjectOfType<CarIngameModifier>() != null)
		{
			FindObjectOfType<CarIngameModifier>().UpdateCar();
		}
	}

	public void UnlockCar(int index)
	{
		Cars[index].IsLocked = false;
		if (SettingsController.Instance.Haptics)
		{
			TapticManager.Impact(ImpactFeedback.Medium);
		}

		SaveCars();
	}

	public void TrialCar(int index)
	{
		_lastTrialCarId = index;
		// The trial length comes from RemoteSettingLoader.NoAdTimer, in seconds, since Update
		// subtracts seconds from it.
		Cars[index].AdUnlockTimer = RemoteSettingLoader.NoAdTimer;
		if (SettingsController.Instance.Haptics)
		{
			TapticManager.Impact(ImpactFeedback.Light);
		}

		if (!Cars[index].Drived)
		{
			SaveGame.Instance.TestDrive++;
			Cars[index].Drived = true;
			GameDataController.Save(true, String.Format("{0}{1}", TestSavePrefix, index));
			SaveGame.Instance.SaveStats();
		}

		if (FindObjectOfType<CarIngameModifier>() != null)
		{
			FindObjectOfType<CarIngameModifier>().UpdateCar();
		}
	}

	public float GetTrialTimer()
	{
		// -1 signals that no trial is running.
		if (_lastTrialCarId <= 0)
			return -1;

		return Cars[_lastTrialCarId].AdUnlockTimer;
	}

	public int GetRandomLockedCarId()
	{
		if (_allUnlocked || _lastTrialCarId > 0)
			return -1;

		List<int> randomCars = new List<int>();
		for (int i = 0; i < Cars.Count; i++)
		{
			// A car qualifies only if it is still locked, has no star or sticker requirement and
			// has no trial running.
			if (Cars[i].IsLocked && Cars[i].StarLockValue <= 0 && Cars[i].StickerLockValue <= 0 && Cars[i].AdUnlockTimer <= 0)
			{
				randomCars.Add(i);
			}
		}

		// Random.Range with ints excludes its maximum, so any list position from 0 to Count-1 can
		// be picked; returns -1 when no car qualifies.
		return randomCars.Count > 0 ? randomCars[UnityEngine.Random.Range(0, randomCars.Count)] : -1;
	}

	public void UnlockAllCars()
	{
		for (int i = 0; i < Cars.Count; i++)
		{
			Cars[i].IsLocked = false;
			// -1 clears every timer, so the countdown in Update finds nothing to do.
			Cars[i].AdUnlockTimer = -1;
		}

		_lastTrialCarId = -1;
		ShowPopUpForCarId = -1;
		// From now on, Update and GetRandomLockedCarId return early.
		_allUnlocked = true;
		SaveCars();
	}

	private void LoadCars()
	{
		for (var i = 0; i < Cars.Count; i++)
		{
			var saveKey = String.Format("{0}{1}", CharacterSavePrefix, i);
			if (GameDataController.Exists(saveKey))
			{
				// When a key is missing, the inspector value stays in place.
				Cars[i].IsLocked = GameDataController.Load<bool>(saveKey);
			}

			saveKey = String.Format("{0}{1}", TestSavePrefix, i);
			if (GameDataController.Exists(saveKey))
			{
				Cars[i].Drived = GameDataController.Load<bool>(saveKey);
			}
		}
	}

	private void SaveCars(bool toCloud = true)
	{
		for (var i = 0; i < Cars.Count; i++)
		{
			GameDataController.Save(Cars[i].IsLocked, String.Format("{0}{1}", CharacterSavePrefix, i));
		}

		// FromJson passes false, so it writes only to GameDataController and skips GPSSaveGame.
		if (toCloud)
		{
			GPSSaveGame.Instance.SaveNow();
		}
	}

	public Dictionary<string, object> ToJson()
	{
		var d = new Dictionary<string, object>();
		for (var i = 0; i < Cars.Count; i++)
		{
			// Dictionary.Add throws on a duplicate key, so car names must be unique.
			d.Add(Cars[i].CarName, Cars[i].IsLocked);
		}

		return d;
	}

	public void FromJson(Dictionary<string, object> sData)
	{
		for (var i = 0; i < Cars.Count; i++)
		{
			if (sData.ContainsKey(Cars[i].CarName))
			{
				// A car stays locked only if both local and incoming data say locked: local true
				// with incoming false gives false, so an unlock on either side is kept.
				Cars[i].IsLocked = Cars[i].IsLocked && (bool) sData[Cars[i].CarName];
			}
		}

		SaveCars(false);
	}
}
