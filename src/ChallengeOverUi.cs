/*
 * End-of-race results screen. ShowNow fills in the track name, best time and the three targets. It
 * counts stars by comparing the lap time with each target, works out the new-record and
 * ghost-beaten flags, posts and saves scores, and then starts WaitAndEnable. That coroutine
 * reveals the lap time, the failed or high-score mark and the stars one at a time, with sounds and
 * short real-time waits. It can then open ghost-related popups. DisableEndRoutine stops the reveal
 * and sets _noPopUps, which the coroutine checks before opening each popup. ShowNow clears that
 * flag for the next race.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class ChallengeOverUi : MonoBehaviour
{
	public GameObject Buttons;

	public GameObject ButtonsFailed;

	public GameObject SendGhostButton;

	public Text RacenameText;

	public Text BestTime;

	public Text Target1;

	public Text Target2;

	public Text Target3;

	public GameObject Star1;

	public GameObject Star2;

	public GameObject Star3;

	public Text Lap1TimeText;

	public GameObject HighScore;

	public GameObject FailedObject;

	public GameObject LeaderboarGameObject;

	/// <summary>
	/// Stars earned this race, 0 to 3, one per target the lap time meets.
	/// </summary>
	private int _gotStarsCount;

	private bool _newRecord;

	private bool _showGhostShareButton;

	private bool _beatenpopupShow;

	/// <summary>
	/// Never cleared here, so the dev-ghost popup branch runs at most once for this component's
	/// lifetime.
	/// </summary>
	private bool _devGhostPopUpDone;

	/// <summary>
	/// When true, the coroutine still sets its flags but opens no popup.
	/// </summary>
	private bool _noPopUps;

	private bool _challengePopUpOnce;

	public void ShowNow()
	{
		_noPopUps = false;
		_challengePopUpOnce = false;
		Buttons.SetActive(false);
		gameObject.SetActive(true);
		Star1.SetActive(false);
		Star2.SetActive(false);
		Star3.SetActive(false);
		FailedObject.SetActive(false);
		HighScore.SetActive(false);
		SendGhostButton.SetActive(false);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Coin);
		// hasScene guards every read of the current scene; without a scene, targets fall back to 10, 9
		// and 8 seconds.
		bool hasScene = SceneLoader.Instance.Current != null && SceneLoader.Instance.Current.Storage != null;
		float shownTime = 0f;
		if (hasScene)
		{
			shownTime = SceneLoader.Instance.Current.Storage.GetBestTime();
		}
		// A best time of zero or less means no record and is shown as "-".
		BestTime.text = $"{((shownTime <= 0f) ? "-" : Utils.FormatTime(shownTime))}";
		float bestTime = shownTime;
		int starCount = 0;//星星数
		// The visible name is then replaced by a fixed localized string when it exactly matches
		// one of the listed names; any other name is shown unchanged.
		RacenameText.text = ((!hasScene) ? string.Empty : SceneLoader.Instance.Current.VisibleName);
        //赛道名称汉化
        if (RacenameText.text == "Snow")RacenameText.text = "雪";
        if (RacenameText.text == "Ice")RacenameText.text = "冰";
        if (RacenameText.text == "Slope")RacenameText.text = "坡";
        if (RacenameText.text == "Underpass")RacenameText.text = "地下通道";
        if (RacenameText.text == "Hollow")RacenameText.text = "中空";
        if (RacenameText.text == "Cold")RacenameText.text = "冷";
        if (RacenameText.text == "Snowman")RacenameText.text = "雪人";
        if (RacenameText.text == "Downhill")RacenameText.text = "下坡";
        if (RacenameText.text == "Freeze")RacenameText.text = "冻结";
        if (RacenameText.text == "Trapdoor")RacenameText.text = "活板门";
        if (RacenameText.text == "Sharpener")RacenameText.text = "卷笔刀";
        if (RacenameText.text == "Undercup")RacenameText.text = "杯底";
        if (RacenameText.text == "Train")RacenameText.text = "培养";
        if (RacenameText.text == "Trainee")RacenameText.text = "实习生";
        if (RacenameText.text == "U-Turns")RacenameText.text = "掉头";
        if (RacenameText.text == "Angle")RacenameText.text = "角度";
        if (RacenameText.text == "AngleToo")RacenameText.text = "角度太";
        if (RacenameText.text == "DonutX")RacenameText.text = "甜甜圈";
        if (RacenameText.text == "Switchboard")RacenameText.text = "总机";
        if (RacenameText.text == "Dropnot")RacenameText.text = "上升";
        if (RacenameText.text == "Welcome!")RacenameText.text = "欢迎！";
        if (RacenameText.text == "Best Curve")RacenameText.text = "最佳曲线";
        if (RacenameText.text == "Twirls")RacenameText.text = "旋转";
        if (RacenameText.text == "Collect")RacenameText.text = "收藏";
        if (RacenameText.text == "Around")RacenameText.text = "周围";
        if (RacenameText.text == "Half Eight")RacenameText.text = "半八";
        if (RacenameText.text == "Slopes")RacenameText.text = "连续下坡";
        if (RacenameText.text == "Shorts")RacenameText.text = "短裤";
        if (RacenameText.text == "Plenty")RacenameText.text = "大量";
        if (RacenameText.text == "Drifty")RacenameText.text = "飘浮";
        if (RacenameText.text == "Eighties")RacenameText.text = "八十年代";
        if (RacenameText.text == "Passage")RacenameText.text = "通道";
        if (RacenameText.text == "Bridges")RacenameText.text = "桥梁";
        if (RacenameText.text == "Switchback")RacenameText.text = "回切";
        if (RacenameText.text == "Seesaw")RacenameText.text = "跷跷板";
        if (RacenameText.text == "Drop")RacenameText.text = "下降";
        if (RacenameText.text == "Gates")RacenameText.text = "盖茨";
        if (RacenameText.text == "De loop")RacenameText.text = "德循环";
        if (RacenameText.text == "BigWheel")RacenameText.text = "巨轮";
        if (RacenameText.text == "UpDown")RacenameText.text = "上下";
        if (RacenameText.text == "Xing")RacenameText.text = "兴";
        if (RacenameText.text == "ZigZag")RacenameText.text = "之字形";
        if (RacenameText.text == "ZigZag2")RacenameText.text = "之字形2";
        if (RacenameText.text == "ZigZag3")RacenameText.text = "之字形3";
        if (RacenameText.text == "Hole in 1")RacenameText.text = "1洞";
        if (RacenameText.text == "Champion")RacenameText.text = "冠军";
        if (RacenameText.text == "Beyond")RacenameText.text = "超越";
        if (RacenameText.text == "Woods")RacenameText.text = "树木";
        if (RacenameText.text == "Woods2")RacenameText.text = "树木2";
        if (RacenameText.text == "Rampy")RacenameText.text = "兰皮";
        if (RacenameText.text == "Longhaul")RacenameText.text = "长途";
        float lapTime = TrackController.Instance.LapTime;
		// Each target is tested on its own with lap <= target. For example, with no scene the
		// targets are 10, 9 and 8, so an 8.5 s lap meets two and earns 2 stars.
		shownTime = ((!hasScene) ? 10f : SceneLoader.Instance.Current.Target1);
		if (lapTime <= shownTime)
		{
			starCount++;
		}
		Target1.text = $"{((shownTime <= 0f) ? "-" : Utils.FormatTime(shownTime))}";
		shownTime = ((!hasScene) ? 9f : SceneLoader.Instance.Current.Target2);
		if (lapTime <= shownTime)
		{
			starCount++;
		}
		Target2.text = $"{((shownTime <= 0f) ? "-" : Utils.FormatTime(shownTime))}";
		shownTime = ((!hasScene) ? 8f : SceneLoader.Instance.Current.Target3);
		if (lapTime <= shownTime)
		{
			starCount++;
		}
		Target3.text = $"{((shownTime <= 0f) ? "-" : Utils.FormatTime(shownTime))}";
		_gotStarsCount = starCount;
		// Zero stars shows the failed buttons, and WaitAndEnable then hides the normal buttons.
		ButtonsFailed.SetActive(_gotStarsCount == 0);
		if (ButtonsFailed.activeSelf)
		{
			ButtonsFailed.GetComponent<MenuPanel>().Activate(force: true);
		}
		shownTime = lapTime;
		Lap1TimeText.text = Utils.FormatTime(shownTime);
		Lap1TimeText.transform.parent.gameObject.SetActive(false);
		// Exact float equality between this lap and the stored best. A stored best of 0 (no
		// record) never matches a positive lap.
		_newRecord = shownTime == bestTime;
		// The ghost was beaten when this lap is shorter than the ghost time; _challengePopUpOnce
		// keeps it to one popup per race over.
		_beatenpopupShow = !_challengePopUpOnce && GhostNetwork.Instance != null && GhostNetwork.Instance.GhostTime > 0f && TrackController.Instance.LapTime - GhostNetwork.Instance.GhostTime < 0f;
		// The share button needs a scene other than Track8, remote sharing enabled, network
		// reachability and at least one star.
		_showGhostShareButton = hasScene && !SceneLoader.Instance.Current.SceneName.Equals("Track8") && RemoteSettingLoader.GhostShareEnabled && Application.internetReachability != NetworkReachability.NotReachable && _gotStarsCount > 0;
		if (SceneLoader.Instance.Current != null)
		{
			int sceneNumber = SceneLoader.Instance.GetSceneNumber(SceneLoader.Instance.Current);
			// The leaderboard id comes from the scene number; for example, scene 3 gives "Rally3".
			// The leaderboard is hidden on TV or when the number is 0 or less.
			if (sceneNumber > 0 && !DeviceSettings.RunningOnTV)
			{
				string leaderboardId = $"Rally{sceneNumber}";
				if (_newRecord)
				{
					// On a new record, bestTime equals this lap, so the lap is what gets posted.
					GameCenter.Instance.PostScore(bestTime, leaderboardId);
				}
				LeaderboarGameObject.SetActive(true);
				// A positive ranking shows as "#rank"; otherwise the localized scores label is
				// shown.
				if (GameCenter.Instance.GetLeaderboardRanking(leaderboardId) > 0)
				{
					LeaderboarGameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = $"#{GameCenter.Instance.GetLeaderboardRanking(leaderboardId)}";
				}
				else
				{
					LocalizationLoader.Instance.SetText(LeaderboarGameObject.GetComponentInChildren<UnityEngine.UI.Text>(), "Locale.Scores");
				}
			}
			else
			{
				LeaderboarGameObject.SetActive(false);
			}
			if (SceneLoader.Instance != null && SceneLoader.Instance.Current != null && CustomAnalytics.Instance != null)
			{
				CustomAnalytics.Instance.CustomEvent($"{SceneLoader.Instance.Current.VisibleName}_completed");
			}
		}
		if (_newRecord)
		{
			// The cloud save runs only on a new record; the scene storage is saved every time
			// SceneLoader exists.
			GPSSaveGame.Instance.SaveNow();
		}
		if (SceneLoader.Instance != null)
		{
			SceneLoader.Instance.SaveCurrentStorage();
		}
        StartCoroutine(WaitAndEnable());
    }

	public void DisableEndRoutine()
	{
		// Ends the reveal wherever it is, so stars not yet shown stay hidden.
		StopAllCoroutines();
		_noPopUps = true;
	}

	private IEnumerator WaitAndEnable()
	{
		// Every wait adds each frame's unscaled delta, so it counts real elapsed time.
		float timer = 0f;
		// Exactly one of the two button sets is shown, depending on whether the failed buttons
		// were activated.
		Buttons.SetActive(!ButtonsFailed.activeSelf);
		if (Buttons.activeSelf)
		{
			Buttons.GetComponent<MenuPanel>().Activate(force: true);
		}
		if (_gotStarsCount > 0)
		{
			while (timer <= 0.5f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
		}
		// In dev mode, a beaten ghost opens its popup here and sets _challengePopUpOnce, which
		// blocks the ghost-victory popup at the end.
		if (_beatenpopupShow && GameModeController.Instance.DevModeEnabled)
		{
			if (!_noPopUps)
			{
				MenuPopUpContainer.Instance.DevGhostBeatenPopUpOpen();
			}
			_challengePopUpOnce = true;
		}
		Lap1TimeText.transform.parent.gameObject.SetActive(true);
		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);
		timer = 0f;
		while (timer <= 0.2f)
		{
			timer += Time.unscaledDeltaTime;
			yield return null;
		}
		if (_gotStarsCount == 0)
		{
			FailedObject.SetActive(true);
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Failed);
		}
		if (_newRecord)
		{
			timer = 0f;
			while (timer <= 0.2f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			HighScore.SetActive(true);
			AudioController.Instance.Play(AudioTag.AudioTagEffect.HighScore);
		}
		// A 0.33 s pause comes before the first star; each further star waits 0.2 s.
		if (_gotStarsCount > 0)
		{
			timer = 0f;
			while (timer <= 0.33f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
		}
		if (_gotStarsCount > 0)
		{
			Star1.SetActive(true);
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Star1);
		}
		if (_gotStarsCount > 1)
		{
			timer = 0f;
			while (timer <= 0.2f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			Star2.SetActive(true);
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Star2);
		}
		if (_gotStarsCount > 2)
		{
			timer = 0f;
			while (timer <= 0.2f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			Star3.SetActive(true);
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Star3);
			timer = 0f;
			while (timer <= 0.2f)
			{
				timer += Time.unscaledDeltaTime;
				yield return null;
			}
			// "GSSHONW" marks that the ghost-share popup has been offered. The first three-star
			// finish saves the key and offers sharing; later ones offer the dev-ghost popup
			// instead.
			bool ghostShareShown = GameDataController.Exists("GSSHONW");
			if (!ghostShareShown && !_beatenpopupShow && !GameModeController.Instance.DevModeEnabled && RemoteSettingLoader.GhostShareEnabled && !SceneLoader.Instance.Current.SceneName.Equals("Track8"))
			{
				GameDataController.Save<bool>(true, "GSSHONW");
				if (!_noPopUps)
				{
					MenuPopUpContainer.Instance.OpenGhostShare();
				}
			}
			else if (ghostShareShown && !_devGhostPopUpDone && !_beatenpopupShow && !GameModeController.Instance.DevModeEnabled && !SceneLoader.Instance.Current.SceneName.Equals("Track8"))
			{
				_devGhostPopUpDone = true;
				// The popup gets this scene's position within its group; for example, the third
				// scene of its group passes 2.
				if (!SceneLoader.Instance.Current.Storage.DevBeaten)
				{
					var groupScenes = SceneLoader.Instance.GetGroupScenes(SceneLoader.Instance.Current.Group);
					for (int i = 0; i < groupScenes.Count; i++)
					{
						if (groupScenes[i].SceneName.Equals(SceneLoader.Instance.Current.SceneName))
						{
							if (!_noPopUps)
							{
								MenuPopUpContainer.Instance.OpenDevGhostPopUp(i, SceneLoader.Instance.Current.SceneName);
							}
							break;
						}
					}
				}
			}
		}
		// The time passed is lap minus ghost time, so it is negative; for example, a 41.2 s lap
		// against a 42.0 s ghost gives -0.8.
		if (_beatenpopupShow && !_challengePopUpOnce && RemoteSettingLoader.GhostShareEnabled && !GameModeController.Instance.DevModeEnabled)
		{
			if (!_noPopUps)
			{
				MenuPopUpContainer.Instance.ShowGhostVictory(TrackController.Instance.LapTime - GhostNetwork.Instance.GhostTime);
			}
			_challengePopUpOnce = true;
		}
	}

	/// <summary>
	/// Only a positive rank is shown, and only while the leaderboard label is visible.
	/// </summary>
	public void SetScore(long longScore, int rank)
	{
		if (rank > 0 && LeaderboarGameObject.activeSelf)
		{
			LeaderboarGameObject.GetComponentInChildren<UnityEngine.UI.Text>().text = $"#{rank}";
		}
	}

	public void ButtonOpenGameCenter()
	{
		if (SceneLoader.Instance.Current != null)
		{
			int sceneNumber = SceneLoader.Instance.GetSceneNumber(SceneLoader.Instance.Current);
			// Scene numbers of zero or less have no leaderboard, so nothing opens.
			if (sceneNumber > 0)
			{
				GameCenter.Instance.ShowLeaderboardsUI(sceneNumber);
			}
		}
	}
}
