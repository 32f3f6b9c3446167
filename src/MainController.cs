/*
 * Drives the main menu: it switches between the home, options, achievements, group and three
 * track-selection panels, animates each panel in and out, glides the scene camera, and starts a
 * race scene. CurrentMenu records which screen is showing and decides what the back button and
 * OnEnable restore. SelectedGroup picks which of the three track panels and track lists is used.
 * Panels open through ActivatePanel, which also moves input focus to them, and close through
 * DisablePanelAfter once their off animation has had time to play.
 */
using System.Collections;
using TapticPlugin;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

#pragma warning disable 1591
public class MainController : ControllerBase
{
	// All the panels to be active in the main menu.
	public Animator mainPanel;
	public Animator optionsPanel;
	public Animator trackSelectionPanel;
	public Animator trackSelectionPanel2;
	public Animator trackSelectionPanel3;
	public Animator achievementsPanel;
	public Animator groupPanel;

	public AudioMixer Mixer;
	/// <summary>
	/// OnEnable blends to MenuSnapshot over 1 second, and StartTrack blends to IngameSnapshot over
	/// 2 seconds.
	/// </summary>
	public AudioMixerSnapshot MenuSnapshot;
	public AudioMixerSnapshot IngameSnapshot;

	// Transition variables.
	public Transform SceneCamera;
	/// <summary>
	/// Move samples this curve with a normalized time from 0 to 1 to ease the camera between
	/// positions.
	/// </summary>
	public AnimationCurve FlyCurve;
	public Vector3 HomeTarget;
	public Vector3 TrackTarget;
	public Vector3 OptionsTarget;
	public Vector3 AchievementsTarget;
	public Vector3 GroupTarget;

    // 多赛道菜单
	public MenuTrackScrollList TrackMenu;
	public MenuTrackScrollList TrackMenu2;
	public MenuTrackScrollList TrackMenu3;

	/// <summary>
	/// ButtonCupSelection sets this to 1, and StartTrack casts it to GameMode.
	/// </summary>
	private int _selectedMode;
	[HideInInspector]
	public int SelectedDifficulty;
	/// <summary>
	/// Values 0, 1 and 2 select the first, second and third track panel and TrackMenu; in
	/// StartTrack any value other than 0 or 1 falls back to the third panel.
	/// </summary>
	public int SelectedGroup { get; set; }

	public MenuType CurrentMenu { get; private set; }
	/// <summary>
	/// Stays false until CustomInputController exists, so that Update activates the main panel only
	/// once.
	/// </summary>
	private bool _inputsDone;

	public override void Awake()
	{
		base.Awake();
		// Checking the active scene lets the controller show itself when the game returns to the
		// main menu or starts in the splash scene.
		string nowSceneName = SceneManager.GetActiveScene().name;
        // 判断如果当前场景是主菜单或者SplashScreen，激活此onj
		if (nowSceneName.Equals(Main.MainMenuName) || nowSceneName.Equals("Splash"))
			gameObject.SetActive(true);
	}

	private void Start ()
	{
		// The second argument is the group index each list is built for, matching the values of
		// SelectedGroup.
		TrackMenu.Generate(this, 0);
		TrackMenu2.Generate(this, 1);
		TrackMenu3.Generate(this, 2);
        // 激活 游戏主面板
        mainPanel.GetComponent<MenuPanel>().Activate(false);

        Transform[] trans = mainPanel.transform.GetComponentsInChildren<Transform>();
        for (int i = 0; i < trans.Length; i++)
        {
            Debug.Log("游戏主面板==" + trans[i].name + "=i=" +i);
        }
    }

	public void StartLevel()
	{
		StartTrack(0);
	}

	/// <summary>
	/// track must be a valid index into the scenes returned for SelectedGroup, or the lookup below
	/// fails before CurrentMenu changes.
	/// </summary>
	public void StartTrack(int track)
	{
		IngameSnapshot.TransitionTo(2);

		GameModeController.Instance.ClearCup();
		AudioController.Instance.Play(AudioTag.AudioTagEffect.EngineStart);

		if (CurrentMenu == MenuType.TrackSelection) {
			// A 0.25 s delay gives the HomeOff animation time to play before the panel is
			// disabled.
			if (SelectedGroup == 0) StartCoroutine(DisablePanelAfter(trackSelectionPanel, "HomeOff", 0.25f));
			else if(SelectedGroup == 1) StartCoroutine(DisablePanelAfter(trackSelectionPanel2, "HomeOff", 0.25f));
			else StartCoroutine(DisablePanelAfter(trackSelectionPanel3, "HomeOff", 0.25f));
		}

        // 模式切换
        SceneLoader.Instance.Mode = (GameMode)_selectedMode;
        var activeGroup = SceneLoader.Instance.GetGroupScenes(SelectedGroup);
        SceneLoader.Instance.LoadLevel(activeGroup[track].SceneName);
		CurrentMenu = MenuType.Ingame;

		if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Medium);
	}

	private void Update ()
	{
		if (!_inputsDone && CustomInputController.Instance != null) {
			_inputsDone = true;
			mainPanel.GetComponent<MenuPanel>().Activate(true);
		}
	}

	public void OnEnable()
	{
		// Coming back from a race arrives here with CurrentMenu still Ingame, so the matching
		// track panel is restored and focus goes to its last level; otherwise the home panel is
		// shown.
		MenuSnapshot.TransitionTo(1);

		if (CurrentMenu == MenuType.Ingame) {
			CurrentMenu = MenuType.TrackSelection;
			if (SelectedGroup == 0) {
				ActivatePanel(trackSelectionPanel, "OptionsOn");
				CustomInputController.Instance.SetCurrentButtons(TrackMenu._panel, TrackMenu._lastLevel);
			}
			else if (SelectedGroup == 1) {
				ActivatePanel(trackSelectionPanel2, "OptionsOn");
				CustomInputController.Instance.SetCurrentButtons(TrackMenu2._panel, TrackMenu2._lastLevel);
			}
			else if (SelectedGroup == 2) {
				ActivatePanel(trackSelectionPanel3, "OptionsOn");
				CustomInputController.Instance.SetCurrentButtons(TrackMenu3._panel, TrackMenu3._lastLevel);
			}

			DisablePanel(groupPanel.gameObject);
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));
		} else {
			ActivatePanel(mainPanel, "HomeOn");
			CurrentMenu = MenuType.Main;
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));
		}
    }

    #region Buttons

    public void PlayClick()
	{
		AudioController.Instance.Play(AudioTag.AudioTagEffect.Button);
	}

	public void ButtonAchievements()
	{
		CurrentMenu = MenuType.Achievements;
		ActivatePanel(achievementsPanel, "OptionsOn");
		StartCoroutine(DisablePanelAfter(mainPanel, "HomeOff", 0.1f));
		StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));
		if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Medium);
	}

	public void ButtonOptions()
	{
		CurrentMenu = MenuType.Options;
		ActivatePanel(optionsPanel, "OptionsOn");
		StartCoroutine(DisablePanelAfter(mainPanel, "HomeOff", 0.1f));
		StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));
		if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Medium);
	}

	public void ButtonCarSelection()
	{
		PlayClick();
		MenuPopUpContainer.Instance.OpenCarPopUp();
	}

	public void ButtonGroupSelection()
	{
		CurrentMenu = MenuType.GroupSelection;
		ActivatePanel(groupPanel, "OptionsOn");
		StartCoroutine(DisablePanelAfter(mainPanel, "HomeOff", 0.1f));
		StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));
		if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Medium);
	}

	public void ButtonCupSelection(int group)
	{
		// Group 1 stays locked unless Chap3 is nonzero or group 0 has reached Group2LockStarCount
		// stars; group 2 needs Chap3 to be nonzero and otherwise opens the purchase popup.
		if (group == 1 && SaveGame.Instance.Chap3 == 0 && SceneLoader.Instance.CalculateStarCountForGroup(0) < GroupSelectionUi.Group2LockStarCount) {
			AudioController.Instance.Play(AudioTag.AudioTagEffect.Failed);
			MenuPopUpContainer.Instance.ShowInfoPopUp("Locale.InfoMoreStars");
			if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Heavy);
			return;
		}
		if (group == 2 && SaveGame.Instance.Chap3 == 0)  {
			MenuPopUpContainer.Instance.OpenPurchaseChapterPopUp();
			if (SettingsController.Instance.Haptics) TapticManager.Impact(ImpactFeedback.Heavy);
			return;
		}

        // 模式设置 默认设置为Single
        _selectedMode = 1;

		SelectedGroup = group;
		CurrentMenu = MenuType.TrackSelection;

		if (SelectedGroup == 0) ActivatePanel(trackSelectionPanel, "OptionsOn");
		if (SelectedGroup == 1) ActivatePanel(trackSelectionPanel2, "OptionsOn");
		if (SelectedGroup == 2) ActivatePanel(trackSelectionPanel3, "OptionsOn");

		StartCoroutine(DisablePanelAfter(groupPanel, "HomeOff", 0.1f));
		StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.5f, 0f));

		if (SettingsController.Instance.Haptics)  TapticManager.Impact(ImpactFeedback.Medium);

		// Focus is set after ActivatePanel, so the track list's last level overrides the default
		// index 0 that MenuPanel.Activate selects.
		if (SelectedGroup == 0) CustomInputController.Instance.SetCurrentButtons(TrackMenu._panel, TrackMenu._lastLevel);
		if (SelectedGroup == 1) CustomInputController.Instance.SetCurrentButtons(TrackMenu2._panel, TrackMenu2._lastLevel);
		if (SelectedGroup == 2) CustomInputController.Instance.SetCurrentButtons(TrackMenu3._panel, TrackMenu3._lastLevel);
	}

	#region Back Button

	public void ButtonMenu()
	{
		// Stops any pending panel disables and camera moves from an earlier transition, so one
		// cannot finish later and hide a panel that is being shown again.
		StopAllCoroutines();
		AudioController.Instance.Play(AudioTag.AudioTagEffect.ButtonSmall);

		if (CurrentMenu == MenuType.Options) {
			ActivatePanel(mainPanel, "HomeOn");
			StartCoroutine(DisablePanelAfter(optionsPanel, "OptionsOff", 0.15f));
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.75f, 0f));
			CurrentMenu = MenuType.Main;
			CustomInputController.Instance.PopPanel();
		} else if (CurrentMenu == MenuType.Achievements) {
			ActivatePanel(mainPanel, "HomeOn");
			StartCoroutine(DisablePanelAfter(achievementsPanel, "OptionsOff", 0.15f));
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.75f, 0f));
			CurrentMenu = MenuType.Main;
			CustomInputController.Instance.PopPanel();
			// Achievements and group selection call PopPanel twice when leaving, while options
			// calls it once.
			CustomInputController.Instance.PopPanel();
		} else if (CurrentMenu == MenuType.GroupSelection) {
			ActivatePanel(mainPanel, "HomeOn");
			StartCoroutine(DisablePanelAfter(groupPanel, "OptionsOff", 0.15f));
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.75f, 0f));
			CurrentMenu = MenuType.Main;
			if (MenuPopUpContainer.Instance.NoAdsPopup.gameObject.activeSelf)
				MenuPopUpContainer.Instance.NoAdsPopup.Close ();
			CustomInputController.Instance.PopPanel();
			CustomInputController.Instance.PopPanel();
		} else if (CurrentMenu == MenuType.TrackSelection)  {
			MenuPopUpContainer.Instance.CloseCarPopUp();
			// Going back from track selection resets input panels to the main one before the group
			// panel is activated, instead of popping.
			CustomInputController.Instance.ClearAllExceptMain();
			ActivatePanel(groupPanel, "HomeOn");
			if (SelectedGroup == 0) StartCoroutine(DisablePanelAfter(trackSelectionPanel, "OptionsOff", 0.15f));
			if (SelectedGroup == 1) StartCoroutine(DisablePanelAfter(trackSelectionPanel2, "OptionsOff", 0.15f));
			if (SelectedGroup == 2) StartCoroutine(DisablePanelAfter(trackSelectionPanel3, "OptionsOff", 0.15f));
			StartCoroutine(Move(SceneCamera.position, TrackTarget, FlyCurve, 0.75f, 0f));
			CurrentMenu = MenuType.GroupSelection;
		}
	}

	#endregion

	private IEnumerator DisablePanelAfter(Animator panel, string offAnimation, float waitTime) {
		panel.Play(offAnimation);
		float timer = 0f;
		// Time.deltaTime is scaled, so this wait does not end while the time scale is zero; even
		// with waitTime 0 the loop still runs for one frame.
		while (timer <= waitTime) {
			timer += Time.deltaTime;
			yield return null;
		}
		DisablePanel(panel.gameObject);
	}

	public void ButtonMultiPlayer()
	{
		PlayClick();
	}

	#endregion

	/// <summary>
	/// Clears the main panel's MenuPanel before activating the target, so the target's Activate
	/// call is the last to set input focus. The main panel skips this step so it is not switched
	/// off right after being switched on.
	/// </summary>
	private void ActivatePanel(Animator panel, string animationName)
	{
		panel.gameObject.SetActive(true);
		EnablePanel(panel.gameObject);
		if (panel != mainPanel) {
			mainPanel.GetComponent<MenuPanel>().Activate(false);
		}

		panel.GetComponent<MenuPanel>().Activate(true);
        panel.Play(animationName);

    }

    private IEnumerator Move(Vector3 pos1, Vector3 target, AnimationCurve ac, float time, float waitTime)
	{
		float timer = 0f;
		// The first loop runs at least one frame even when waitTime is 0, since timer <= 0 holds
		// at first.
		while (timer <= waitTime) {
			timer += Time.deltaTime;
			yield return null;
		}

		timer = 0f;
		while (timer <= time) {
			// With time 0.5, a timer of 0.25 evaluates the curve at 0.5. The loop stops once timer
			// passes time, so the final frame may sample slightly before the curve's end.
			SceneCamera.position = Vector3.Lerp(pos1, target, ac.Evaluate(timer / time));
			timer += Time.deltaTime;
			yield return null;
		}
		yield break;
	}
}
