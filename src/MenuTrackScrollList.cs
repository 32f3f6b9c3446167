/*
 * Builds and keeps up to date a scrolling list of tracks for one scene group. Generate clones a
 * template item for each scene, fills in its name, best time, stars, lock and star-gate state,
 * wires its button to StartLevel, and fills the input lists of the top, track and leaderboard
 * panels. OnEnable re-runs the same evaluation through UpdateItems, which also plays unlock
 * effects and saves the newest unlocked index, then scrolls the list to that track after a short
 * delay. Update drives controller and keyboard navigation: it follows the selection from
 * CustomInputController, eases the content toward a target offset, and moves focus between the top
 * bar, track row and leaderboard row with MoveUp and MoveDown, tracking which one has focus in
 * _panelId. Generate has to run first, because _items and _locks only exist after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Comtains logic for level selection screen. Handles level button functionality and 
/// across device form factor navigation mechanics.
/// </summary>
public class MenuTrackScrollList : MonoBehaviour
{
    /// <summary>
    /// Set by Generate; StartLevel passes the chosen track index to it, and Update reads its
    /// current menu.
    /// </summary>
    private MainController _mainMenuController;
    /// <summary>
    /// One clone per scene, in the same order as GetGroupScenes. It stays null until Generate runs,
    /// which OnEnable and UpdateRanks check for.
    /// </summary>
    private MenuTrackItem[] _items;
    /// <summary>
    /// Lock state of each item as the last Generate or UpdateItems pass left it. UpdateItems
    /// compares against it to find tracks that have just opened.
    /// </summary>
    private bool[] _locks;

    /// <summary>
    /// Template item. Clones are placed under its parent, which is also the scroll content, and the
    /// template itself is hidden once they are built.
    /// </summary>
    public MenuTrackItem MenuItem;
    public ScrollRect Scroller = null;
    public Text StarCountText = null;
    public NewStarEffect StarEffect = null;
    public GameObject GameCenterObject = null;

    /// <summary>
    /// Horizontal speed below which Update zeroes the scroll velocity in either direction. For
    /// example, a velocity.x of 3.5 or -3.5 is cut to zero, while 5 is kept.
    /// </summary>
    private const float VelocityStopper = 4f;
    private RectTransform _contentRect;
    /// <summary>
    /// Anchored position that Update eases the content toward. Vector3.zero means there is no
    /// target, and a mouse press resets it to zero.
    /// </summary>
    private Vector3 _scrollTarget = Vector3.zero;


    /// <summary>
    /// _panel lists the track buttons. _topPanel lists the top-bar inputs. _leaderBoardPanel lists
    /// the leaderboard buttons, indexed by track.
    /// </summary>
    public MenuPanel _panel;
    public MenuPanel _topPanel;
    public MenuPanel _leaderBoardPanel;
    [SerializeField] public Text NextCarInCounterText;

    /// <summary>
    /// False during the first UpdateItems pass and true after it. PlayUnlockEffect receives this
    /// value.
    /// </summary>
    private bool _firstTimer;

    /// <summary>
    /// Chooses the scene group and the save key: 0 uses "LastOpened", 1 uses "LastOpened1", and any
    /// other value uses "LastOpened2".
    /// </summary>
    private int _group;
    /// <summary>
    /// Index of the focused or last opened track. It is loaded in Generate and changed by unlocks,
    /// StartLevel and controller selection. It serves as the scroll target and as the track
    /// OpenLevelAfterAd starts.
    /// </summary>
    public int _lastLevel { get; private set; }
    /// <summary>
    /// Generates level buttons based on level data storage.
    /// </summary>
    public void Generate(MainController controller, int group)
    {
        _group = group;
        // The template's parent is the same transform the clones go under, so moving this rect
        // scrolls every item.
        _contentRect = MenuItem.transform.parent.GetComponent<RectTransform>();
        _mainMenuController = controller;

        // This count fixes the sizes of _items, _locks and both panel input arrays. UpdateItems
        // indexes _items by the current scene list, so it relies on the group keeping this count.
        int levelCount = SceneLoader.Instance.GetGroupScenes(_group).Count;
        _locks = new bool[levelCount];

        // This star total is shown in the header and compared against each gate's requirement
        // below.
        int stars = SceneLoader.Instance.CalculateStarCount();
        // "{0:00}" pads to at least two digits: 7 becomes "07", and 123 stays "123".
        StarCountText.text = string.Format("{0:00}", stars);

        bool locked = false;
        int starGateId = 0;
        bool onTV = DeviceSettings.RunningOnTV;

        // The first entry is read before the array is replaced, so the top panel keeps it in both
        // branches.
        GameObject firstInput = _topPanel.Inputs.InObjects[0];

        // With IAPDone at or below zero, the no-ads popup button sits between the first input and
        // the close action, giving three entries. Otherwise there are two.
        if (SaveGame.Instance.IAPDone <= 0)
        {
			_topPanel.Inputs.InObjects = new GameObject[3];
            _topPanel.Inputs.InObjects[0] = firstInput;
            // Passing true to GetComponentInChildren includes inactive children, so the button is
            // found even while the popup is hidden.
            _topPanel.Inputs.InObjects[1] = MenuPopUpContainer.Instance.NoAdsPopup.GetComponentInChildren<Button>(true).gameObject;
            _topPanel.Inputs.InObjects[2] = _topPanel.Inputs.CloseAction.gameObject;
        }
        else
        {
            _topPanel.Inputs.InObjects = new GameObject[2];
			_topPanel.Inputs.InObjects[0] = firstInput;
			_topPanel.Inputs.InObjects[1] = _topPanel.Inputs.CloseAction.gameObject;
        }

        _items = new MenuTrackItem[levelCount];
        _panel.Inputs.InObjects = new GameObject[levelCount];
        _leaderBoardPanel.Inputs.InObjects = new GameObject[levelCount];
        var scenes = SceneLoader.Instance.GetGroupScenes(_group);
        for (int i = 0; i < levelCount; i++)
        {
            SceneDetails scene = scenes[i];

            // Each clone is parented where the template lives, so it sits alongside it in the
            // scroll content.
            MenuTrackItem item = Instantiate(MenuItem, MenuItem.transform.parent);
            item.TrackName.text = scene.VisibleName;

            // Known English visible names are replaced by fixed Chinese strings. Each check reads
            // the current text, so a replaced name matches no later key, and names not in the list
            // stay as they are. UpdateItems repeats this table, so edits must be made in both
            // places.
            if (item.TrackName.text == "Snow") item.TrackName.text = "雪";
            if (item.TrackName.text == "Ice") item.TrackName.text = "冰";
            if (item.TrackName.text == "Slope") item.TrackName.text = "坡";
            if (item.TrackName.text == "Underpass") item.TrackName.text = "地下通道";
            if (item.TrackName.text == "Hollow") item.TrackName.text = "中空";
            if (item.TrackName.text == "Cold") item.TrackName.text = "冷";
            if (item.TrackName.text == "Snowman") item.TrackName.text = "雪人";
            if (item.TrackName.text == "Downhill") item.TrackName.text = "下坡";
            if (item.TrackName.text == "Freeze") item.TrackName.text = "冻结";
            if (item.TrackName.text == "Trapdoor") item.TrackName.text = "活板门";
            if (item.TrackName.text == "Welcome!") item.TrackName.text = "欢迎！";
            if (item.TrackName.text == "Best Curve") item.TrackName.text = "最佳曲线";
            if (item.TrackName.text == "Twirls") item.TrackName.text = "旋转";
            if (item.TrackName.text == "Collect") item.TrackName.text = "收藏";
            if (item.TrackName.text == "Around") item.TrackName.text = "周围";
            if (item.TrackName.text == "Half Eight") item.TrackName.text = "半八";
            if (item.TrackName.text == "Slopes") item.TrackName.text = "连续下坡";
            if (item.TrackName.text == "Shorts") item.TrackName.text = "短裤";
            if (item.TrackName.text == "Plenty") item.TrackName.text = "大量";
            if (item.TrackName.text == "Drifty") item.TrackName.text = "飘浮";
            if (item.TrackName.text == "Eighties") item.TrackName.text = "八十年代";
            if (item.TrackName.text == "Passage") item.TrackName.text = "通道";
            if (item.TrackName.text == "Bridges") item.TrackName.text = "桥梁";
            if (item.TrackName.text == "Switchback") item.TrackName.text = "回切";
            if (item.TrackName.text == "Seesaw") item.TrackName.text = "跷跷板";
            if (item.TrackName.text == "Drop") item.TrackName.text = "下降";
            if (item.TrackName.text == "Gates") item.TrackName.text = "盖茨";
            if (item.TrackName.text == "De loop") item.TrackName.text = "德循环";
            if (item.TrackName.text == "BigWheel") item.TrackName.text = "巨轮";
            if (item.TrackName.text == "UpDown") item.TrackName.text = "上下";
            if (item.TrackName.text == "Xing") item.TrackName.text = "兴";
            if (item.TrackName.text == "ZigZag") item.TrackName.text = "之字形";
            if (item.TrackName.text == "ZigZag2") item.TrackName.text = "之字形2";
            if (item.TrackName.text == "ZigZag3") item.TrackName.text = "之字形3";
            if (item.TrackName.text == "Hole in 1") item.TrackName.text = "1洞";
            if (item.TrackName.text == "Champion") item.TrackName.text = "冠军";
            if (item.TrackName.text == "Beyond") item.TrackName.text = "超越";
            if (item.TrackName.text == "Woods") item.TrackName.text = "树木";
            if (item.TrackName.text == "Woods2") item.TrackName.text = "树木2";
            if (item.TrackName.text == "Rampy") item.TrackName.text = "兰皮";
            if (item.TrackName.text == "Longhaul") item.TrackName.text = "长途";
            if (item.TrackName.text == "Sharpener") item.TrackName.text = "卷笔刀";
            if (item.TrackName.text == "Undercup") item.TrackName.text = "杯底";
            if (item.TrackName.text == "Train") item.TrackName.text = "培养";
            if (item.TrackName.text == "Trainee") item.TrackName.text = "实习生";
            if (item.TrackName.text == "U-Turns") item.TrackName.text = "掉头";
            if (item.TrackName.text == "Angle") item.TrackName.text = "角度";
            if (item.TrackName.text == "AngleToo") item.TrackName.text = "角度太";
            if (item.TrackName.text == "DonutX") item.TrackName.text = "甜甜圈";
            if (item.TrackName.text == "Switchboard") item.TrackName.text = "总机";
            if (item.TrackName.text == "Dropnot") item.TrackName.text = "上升";

            // A best time of zero or less counts as never finished: it shows "---" and earns no
            // stars.
            float bestTime = scene.Storage.GetBestTime();
            item.TrackBestTime.text = bestTime <= 0f ? "---" : Utils.FormatTime(bestTime);
            // In group 0, numbering starts at 0 and the first track's number badge is hidden, so
            // the second track reads "1.". Other groups number from 1.
            if (_group == 0)
            {
                item.TrackNumber.text = string.Format("{0}.", i);
                if (i == 0)
                {
                    item.TrackNumber.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                item.TrackNumber.text = string.Format("{0}.", i + 1);
            }
            
            // A star shows when a finished time is at or under its target. With targets 60, 50 and
            // 40 and a best time of 45, Star1 and Star2 show and Star3 does not.
            item.Star1.SetActive(bestTime > 0f && bestTime <= scene.Target1);
            item.Star2.SetActive(bestTime > 0f && bestTime <= scene.Target2);
            item.Star3.SetActive(bestTime > 0f && bestTime <= scene.Target3);

            // locked is a running flag. Once it is set, this track and every later one in the
            // list are shown locked and lose their leaderboard row.
            item.LockObject.SetActive(locked);
            // Locked tracks also hide the parent of their leaderboard row.
            item.LeaderboardObject.transform.parent.gameObject.SetActive(!locked);
            if (item.CollectableTrackObject != null)
            {
                item.CollectableTrackObject.SetActive(scene.CollectableCount > 0);
            }

            // A scene number above zero marks a track that has a leaderboard. UpdateRanks builds
            // the board id from it.
            int rankId = SceneLoader.Instance.GetSceneNumber(scene);
            if (rankId > 0)
            {
				item.LeaderboardId = SceneLoader.Instance.GetSceneNumber(scene);
                item.LeaderboardObject.SetActive(true);
            }
            else
            {
                item.LeaderboardObject.SetActive(false);
            }

            // A track without its first star locks every later track. This is set after the
            // track's own lock display, so the unfinished track itself stays open.
            if (!item.Star1.activeSelf) locked = true;

            // Every third track (indices 2, 5, 8 and so on) checks the next Gates entry.
            // starGateId advances at each such slot whether or not the gate blocks, so index 5
            // checks gate 1. Once Gates runs out, no gate is shown.
            if (i > 0 && (i + 1) % 3 == 0)
            {
                if (SceneLoader.Instance.Gates.Count > starGateId
                    && SceneLoader.Instance.Gates[starGateId].StarCount > stars)
                {
                    // For example, 7 stars against a gate of 12 shows "07/12".
                    item.StarGateItem.MissingStars.text = string.Format("{0:00}/{1:00}", stars, SceneLoader.Instance.Gates[starGateId].StarCount);
                    item.StarGateItem.gameObject.SetActive(true);
                    locked = true;
                }
                else
                {
                    item.StarGateItem.gameObject.SetActive(false);
                }

                starGateId++;
            }
            else
            {
                item.StarGateItem.gameObject.SetActive(false);
            }
            
            // Recorded so that UpdateItems can detect tracks that move from locked to open.
            _locks[i] = item.LockObject.activeSelf;
            item.gameObject.SetActive(true);
			// The loop variable is copied so that each listener captures its own index instead of
			// the shared variable.
			int index = i;
            item.TrackButton.onClick.AddListener(() => StartLevel(index));
            _items[i] = item;
            
            // On TV the leaderboard button is hidden, and its slot in _leaderBoardPanel is left
            // null.
            if (onTV)
                item.LeaderboardObject.GetComponentInChildren<Button>().gameObject.SetActive(false);
            else
                _leaderBoardPanel.Inputs.InObjects[i] = item.LeaderboardObject.GetComponentInChildren<Button>().gameObject;

            _panel.Inputs.InObjects[i] = item.TrackButton.gameObject;
        }
        // The template is hidden so it does not appear as an extra track.
        MenuItem.gameObject.SetActive(false);

		// Restores the last opened index from the group's key, defaulting to 0 when the key is
		// absent.
		if (_group == 0)
			_lastLevel = GameDataController.Exists("LastOpened") ? GameDataController.Load<int>("LastOpened") : 0;		
		else if (_group == 1)
			_lastLevel = GameDataController.Exists("LastOpened1") ? GameDataController.Load<int>("LastOpened1") : 0;		
		else
			_lastLevel = GameDataController.Exists("LastOpened2") ? GameDataController.Load<int>("LastOpened2") : 0;		
    }

    void OnEnable()
    {
        // Nothing is refreshed until Generate has built the items.
        if (_items == null) return;

        UpdateItems();
        // The scroll waits in a coroutine because item positions are read only after the delay in
        // MoveScroller.
        StartCoroutine(MoveScroller());
    }

    /// <summary>
    /// Updates level stars and order.
    /// </summary>
    private void UpdateItems()
    {
        bool onTV = DeviceSettings.RunningOnTV;
        int stars = SceneLoader.Instance.CalculateStarCount();
        // This may show or hide the next-car counter, depending on a random draw.
        UpdateNextCar(stars);
        StarCountText.text = string.Format("{0:00}", stars);

        bool locked = false;
        int starGateId = 0;
		bool showStarGate = stars > 3;

		// This ends up as whether the last track in the group has its first star.
		bool showPopup = false;

        var scenes = SceneLoader.Instance.GetGroupScenes(_group);
        for (int i = 0; i < scenes.Count; i++)
        {
            SceneDetails scene = scenes[i];
            MenuTrackItem item = _items[i];

            // The name is reset from the scene each pass before the same mapping runs, so a mapped
            // name is never mapped twice.
            item.TrackName.text = scene.VisibleName;

            // localization
            Debug.Log("UpdateItems关卡名字==" + item.TrackName.text);

            if (item.TrackName.text == "Snow") item.TrackName.text = "雪";
            if (item.TrackName.text == "Ice") item.TrackName.text = "冰";
            if (item.TrackName.text == "Slope") item.TrackName.text = "坡";
            if (item.TrackName.text == "Underpass") item.TrackName.text = "地下通道";
            if (item.TrackName.text == "Hollow") item.TrackName.text = "中空";
            if (item.TrackName.text == "Cold") item.TrackName.text = "冷";
            if (item.TrackName.text == "Snowman") item.TrackName.text = "雪人";
            if (item.TrackName.text == "Downhill") item.TrackName.text = "下坡";
            if (item.TrackName.text == "Freeze") item.TrackName.text = "冻结";
            if (item.TrackName.text == "Trapdoor") item.TrackName.text = "活板门";
            if (item.TrackName.text == "Welcome!") item.TrackName.text = "欢迎！";
            if (item.TrackName.text == "Best Curve") item.TrackName.text = "最佳曲线";
            if (item.TrackName.text == "Twirls") item.TrackName.text = "旋转";
            if (item.TrackName.text == "Collect") item.TrackName.text = "收藏";
            if (item.TrackName.text == "Around") item.TrackName.text = "周围";
            if (item.TrackName.text == "Half Eight") item.TrackName.text = "半八";
            if (item.TrackName.text == "Slopes") item.TrackName.text = "连续下坡";
            if (item.TrackName.text == "Shorts") item.TrackName.text = "短裤";
            if (item.TrackName.text == "Plenty") item.TrackName.text = "大量";
            if (item.TrackName.text == "Drifty") item.TrackName.text = "飘浮";
            if (item.TrackName.text == "Eighties") item.TrackName.text = "八十年代";
            if (item.TrackName.text == "Passage") item.TrackName.text = "通道";
            if (item.TrackName.text == "Bridges") item.TrackName.text = "桥梁";
            if (item.TrackName.text == "Switchback") item.TrackName.text = "回切";
            if (item.TrackName.text == "Seesaw") item.TrackName.text = "跷跷板";
            if (item.TrackName.text == "Drop") item.TrackName.text = "下降";
            if (item.TrackName.text == "Gates") item.TrackName.text = "盖茨";
            if (item.TrackName.text == "De loop") item.TrackName.text = "德循环";
            if (item.TrackName.text == "BigWheel") item.TrackName.text = "巨轮";
            if (item.TrackName.text == "UpDown") item.TrackName.text = "上下";
            if (item.TrackName.text == "Xing") item.TrackName.text = "兴";
            if (item.TrackName.text == "ZigZag") item.TrackName.text = "之字形";
            if (item.TrackName.text == "ZigZag2") item.TrackName.text = "之字形2";
            if (item.TrackName.text == "ZigZag3") item.TrackName.text = "之字形3";
            if (item.TrackName.text == "Hole in 1") item.TrackName.text = "1洞";
            if (item.TrackName.text == "Champion") item.TrackName.text = "冠军";
            if (item.TrackName.text == "Beyond") item.TrackName.text = "超越";
            if (item.TrackName.text == "Woods") item.TrackName.text = "树木";
            if (item.TrackName.text == "Woods2") item.TrackName.text = "树木2";
            if (item.TrackName.text == "Rampy") item.TrackName.text = "兰皮";
            if (item.TrackName.text == "Longhaul") item.TrackName.text = "长途";
            if (item.TrackName.text == "Sharpener") item.TrackName.text = "卷笔刀";
            if (item.TrackName.text == "Undercup") item.TrackName.text = "杯底";
            if (item.TrackName.text == "Train") item.TrackName.text = "培养";
            if (item.TrackName.text == "Trainee") item.TrackName.text = "实习生";
            if (item.TrackName.text == "U-Turns") item.TrackName.text = "掉头";
            if (item.TrackName.text == "Angle") item.TrackName.text = "角度";
            if (item.TrackName.text == "AngleToo") item.TrackName.text = "角度太";
            if (item.TrackName.text == "DonutX") item.TrackName.text = "甜甜圈";
            if (item.TrackName.text == "Switchboard") item.TrackName.text = "总机";
            if (item.TrackName.text == "Dropnot") item.TrackName.text = "上升";
            float bestTime = scene.Storage.GetBestTime();
            item.TrackBestTime.text = bestTime <= 0f ? "---" : Utils.FormatTime(bestTime);
            if (_group == 0)
            {
                // Unlike Generate, the first track here gets empty number text rather than "0.".
                item.TrackNumber.text = i == 0 ? string.Empty : string.Format("{0}.", i);
                if (i == 0)
                {
                    item.TrackNumber.transform.parent.gameObject.SetActive(false);
                }
            }
            else
            {
                item.TrackNumber.text = string.Format("{0}.", i + 1);
            }
			
            item.Star1.SetActive(bestTime > 0f && bestTime <= scene.Target1);
            item.Star2.SetActive(bestTime > 0f && bestTime <= scene.Target2);
            item.Star3.SetActive(bestTime > 0f && bestTime <= scene.Target3);
            // Shown once the stored DevBeaten flag is set.
            item.DevGhostObject.SetActive(scene.Storage.DevBeaten);

            // When the last track has a star, the game-end popup opens after the loop, on every
            // refresh in which that holds.
            if (i == scenes.Count - 1) showPopup = item.Star1.activeSelf;

            item.LockObject.SetActive(locked);
            item.LeaderboardObject.transform.parent.gameObject.SetActive(!locked);
            if (item.CollectableTrackObject != null)
            {
                item.CollectableTrackObject.SetActive(scene.CollectableCount > 0);
            }

            int rankId = SceneLoader.Instance.GetSceneNumber(scene);
            // On TV the leaderboard stays hidden. Otherwise the id is refreshed from the scene
            // number.
            if (onTV)
            {
				item.LeaderboardObject.SetActive(false);
            }
            else if (rankId > 0)
            {
                item.LeaderboardId = rankId;
                item.LeaderboardObject.SetActive(true);
            }
            else
            {
                item.LeaderboardObject.SetActive(false);
            }
			
			// True when the track was locked on the previous pass and is shown open now. It is
			// computed before this track's own star check updates locked, matching the lock
			// display set above.
			bool justUnlocked = _locks[i] && !locked;
            if (!item.Star1.activeSelf) locked = true;

            if (i > 0 && (i + 1) % 3 == 0)
            {
                if (SceneLoader.Instance.Gates.Count > starGateId
                    && SceneLoader.Instance.Gates[starGateId].StarCount > stars)
                {
                    item.StarGateItem.MissingStars.text = string.Format("{0:00}/{1:00}", stars, SceneLoader.Instance.Gates[starGateId].StarCount);
                    item.StarGateItem.gameObject.SetActive(true);
                    // The button shows when the flag is still set, the previous track is open, and
                    // the shortfall is under 4 stars. Needing 12 with 9 leaves 3 and qualifies;
                    // having 8 leaves 4 and does not.
                    item.StarGateItem.GetStarButton.SetActive(showStarGate && !_items[i - 1].LockObject.activeSelf && SceneLoader.Instance.Gates[starGateId].StarCount - stars < 4);
					showStarGate = false;
                    locked = true;
                }
                else
                {
                    item.StarGateItem.gameObject.SetActive(false);
                }

                starGateId++;
            }
            else
            {
                item.StarGateItem.gameObject.SetActive(false);
            }

            // Updated only after justUnlocked has been read, so the next pass compares against
            // this pass's state.
            _locks[i] = item.LockObject.activeSelf;
            // If several tracks open in one pass, each plays its effect, and the last one becomes
            // _lastLevel and is saved.
            if (justUnlocked)
            {	
                item.PlayUnlockEffect(_firstTimer);
                _lastLevel = i;
				if (_group == 0)
					GameDataController.Save(_lastLevel, "LastOpened");
				else if (_group == 1)
					GameDataController.Save(_lastLevel, "LastOpened1");
				else
					GameDataController.Save(_lastLevel, "LastOpened2");
            }
			
			item.gameObject.SetActive(true);
        }
        // All later passes tell PlayUnlockEffect that this is not the first evaluation.
        _firstTimer = true;
        GameCenterObject.SetActive(false);

		if (showPopup)
		{
			MenuPopUpContainer.Instance.GameEndPopUpOpen();
		}
    }

    /// <summary>
    /// Half the time the counter is hidden. Otherwise it shows the first locked car that needs
    /// stars and is fewer than 3 away. If no car matches, the counter keeps its previous
    /// visibility.
    /// </summary>
    private void UpdateNextCar(int currentStarCount)
    {
        if (Random.value < 0.5f)
        {
            NextCarInCounterText.transform.parent.gameObject.SetActive(false);
            return;
        }
        for (int i = 0; i < CarModifier.Instance.Cars.Count; i++)
        {
            Car car = CarModifier.Instance.Cars[i];
            // Needing 20 with 18 gives 2, so the counter shows "18/20". Having 25 against 20 gives
            // -5, which also qualifies, and Mathf.Min caps the display at "20/20".
            if(car.IsLocked && car.StarLockValue > 0 && car.StarLockValue - currentStarCount < 3)
            {
                NextCarInCounterText.transform.parent.gameObject.SetActive(true);
                NextCarInCounterText.text = string.Format("{0}/{1}", Mathf.Min(car.StarLockValue, currentStarCount), car.StarLockValue);
                // The car's index in the list lets the menu preview show that car.
                NextCarInCounterText.transform.parent.GetComponentInChildren<CarInMenus>().UpdateCar(i);
                break;
            }
        }
    }

    /// <summary>
    /// Tracks after the first are checked against the previous item. A visible gate on it gives the
    /// more-stars message. A missing first star on it, or a lock on this track, gives the one-star
    /// message. Track 0 always passes.
    /// </summary>
    public void StartLevel(int id)
    {   
        if(id > 0)
        {
            if (_items[id - 1].StarGateItem.gameObject.activeSelf)
            {
                MenuPopUpContainer.Instance.ShowInfoPopUp("Locale.InfoMoreStars");
                return;
            }
            else if (!_items[id - 1].Star1.activeSelf || _items[id].LockObject.activeSelf)
            {
                MenuPopUpContainer.Instance.ShowInfoPopUp("Locale.InfoOneStar");
                return;
            }
        }

        // A three-star track whose dev ghost is not yet beaten opens the dev-ghost popup instead
        // of starting.
        if (_items[id].Star3.activeSelf && !_items[id].DevGhostObject.activeSelf)
        {
            MenuPopUpContainer.Instance.OpenDevGhostPopUp(id, SceneLoader.Instance.GetGroupScenes(_group)[id].SceneName);
        }
        else
        {
			MenuPopUpContainer.Instance.UpdateTryCounter();
			_lastLevel = id;
			// Uses the same key choice by group as Generate and UpdateItems.
			GameDataController.Save(_lastLevel, _group == 0 ? "LastOpened" : _group == 1 ? "LastOpened1" : "LastOpened2");
			// The event name uses the displayed name, so for mapped tracks it contains the Chinese
			// text plus "_start".
			CustomAnalytics.Instance.CustomEvent(string.Format("{0}_start", _items[id].TrackName.text), null);
            _mainMenuController.StartTrack(id);
        }
    }

    /// <summary>
    /// Re-runs StartLevel on the saved index, so all of its checks and the dev-ghost branch apply
    /// again.
    /// </summary>
    public void OpenLevelAfterAd()
    {
        StartLevel(_lastLevel);
    }

    /// <summary>
    /// Converts the content origin and the target into the scroller's local space. Their difference
    /// becomes the content's anchored x, which puts the target where the origin was, while y is
    /// kept. With the content at x 0 and the target at x 300, x becomes -300. This snaps at once,
    /// whereas Update eases.
    /// </summary>
    private void StoreSelectedLevelPosition(Vector3 target)
    {
        Vector2 contentPos = Scroller.transform.InverseTransformPoint(_contentRect.position);
        Vector2 targetPos = Scroller.transform.InverseTransformPoint(target);
        Vector2 delta = contentPos - targetPos;
        delta.y = _contentRect.anchoredPosition.y;
        _contentRect.anchoredPosition = delta;
    }

    IEnumerator MoveScroller()
    {
        // About 0.15 unscaled seconds, which gives layout time to settle before positions are read.
        float elapsed = 0f;
        // Waiting about 0.15 unscaled seconds gives the layout time to place items before their
        // positions are read.
        while (elapsed <= 0.15f)
        {
            elapsed += Time.unscaledDeltaTime;
            yield return null;
        }

        // A saved index outside the list skips the scroll.
        if (_items != null && _items.Length > _lastLevel)
            StoreSelectedLevelPosition(_items[_lastLevel].transform.position);
    }

    private void Update()
    {
        // Kills slow drift so the list comes to rest instead of creeping.
        if (Scroller.velocity.x > -VelocityStopper && Scroller.velocity.x < VelocityStopper)
        {
            Scroller.velocity = Vector2.zero;
        }

        if (_panel == null || !_panel.IsActive || 
            MenuPopUpContainer.Instance.CarPopup.gameObject.activeSelf ||
            MenuPopUpContainer.Instance.DevModePopup.gameObject.activeSelf ||
            _mainMenuController.CurrentMenu != MenuType.TrackSelection)
        {
            // While the list is not usable, focus resets: to -1 if the car popup is open,
            // otherwise to 0, so navigation starts from a known row when the list is usable again.
            _panelId = MenuPopUpContainer.Instance.CarPopup.gameObject.activeSelf ? -1 : 0;
            return;
        }

        // Only while the track row has focus does a new selection set the scroll target. The index
        // is clamped to the range 1 through Length-2, so with 10 items, selecting 0 aims at 1 and
        // selecting 9 aims at 8.
        if (_panelId == 0 && _lastLevel != CustomInputController.Instance.GetSelected())
        {
            _lastLevel = CustomInputController.Instance.GetSelected();
            Vector2 contentPos = Scroller.transform.InverseTransformPoint(_contentRect.position);
            Vector2 targetPos = Scroller.transform.InverseTransformPoint(_items[Mathf.Min(Mathf.Max(1, _lastLevel), _items.Length - 2)].transform.position);
            _scrollTarget = contentPos - targetPos;
            _scrollTarget.y = _contentRect.anchoredPosition.y;
            // Blocks the up and down handling below in the same frame.
            _moveUsed = true;
        }
        // One step per press: _moveUsed stays true until every direction button is released and
        // the vertical axis is within 0.1. Axis movement counts only past 0.9.
        if(!_moveUsed && !CustomInputController.Instance.MoveUsed && (Input.GetButtonDown("Up") ||
                                                                      Input.GetAxisRaw("Vertical") > 0.9f))
        {
            MoveUp();
        }
        if(!_moveUsed && !CustomInputController.Instance.MoveUsed && (Input.GetButtonDown("Down") || 
                                                                      Input.GetAxisRaw("Vertical") < -0.9f))
        {
            MoveDown();
        }

        if(!Input.GetButton("Down") && !Input.GetButton("Up") &&
            !Input.GetButton("Left") && !Input.GetButton("Right") &&
            Math.Abs(Input.GetAxisRaw("Vertical")) < 0.1f)
        {
            _moveUsed = false;
        }
        
        if(_scrollTarget != Vector3.zero)
        {
            // Moves a fraction Time.deltaTime × 15 of the remaining distance each frame, which is
            // about 0.25 per frame at 60 fps.
            _contentRect.anchoredPosition = Vector3.Lerp(_contentRect.anchoredPosition, _scrollTarget, Time.deltaTime * 15f);
        }
        
        if(Input.GetMouseButtonDown(0))
        {
            // A mouse press drops the target so easing does not fight a drag.
            _scrollTarget = Vector3.zero;
        }
		
    }

    /// <summary>
    /// Focus row: -1 is the top bar, 0 the track row, and 1 the leaderboard row.
    /// </summary>
    private int _panelId = 0;
    /// <summary>
    /// Set by MoveUp and MoveDown and cleared in Update once the input returns to neutral.
    /// </summary>
    private bool _moveUsed = false;

	/// <summary>
	/// From the top bar, focus goes to the track row at _lastLevel. From either other row, it goes
	/// to the leaderboard row when the focused track's leaderboard is shown and unlocked, and
	/// otherwise wraps to the top bar.
	/// </summary>
	public void MoveDown()
    {
        _moveUsed = true;
        if(_panelId == -1)
        {
            _panelId = 0;
            CustomInputController.Instance.SetCurrentButtons(_panel, _lastLevel);
        }
        else if (_items[_lastLevel].LeaderboardObject.activeSelf && !_items[_lastLevel].LockObject.activeSelf)
        {
            _panelId = 1;
            CustomInputController.Instance.SetCurrentButtons(_leaderBoardPanel, _lastLevel);
        }
        else
        {
            _panelId = -1;
            CustomInputController.Instance.SetCurrentButtons(_topPanel, 0);
        }
	}

	/// <summary>
	/// From the track row, focus goes to the top bar. From the leaderboard row or the top bar, it
	/// goes to the track row at _lastLevel.
	/// </summary>
	public void MoveUp()
    {
        _moveUsed = true;
        if(_panelId == 0)
        {
            _panelId = -1;
            CustomInputController.Instance.SetCurrentButtons(_topPanel, 0);
        }
        else if (_panelId == 1)
        {
            _panelId = 0;
            CustomInputController.Instance.SetCurrentButtons(_panel, _lastLevel);
        }
        else
        {
            _panelId = 0;
            CustomInputController.Instance.SetCurrentButtons(_panel, _lastLevel);
        }
	}

    /// <summary>
    /// Hides only the lock overlays. _locks and the stars are left unchanged, so StartLevel still
    /// refuses a track whose previous track has no star or shows a gate.
    /// </summary>
    public void DebugUnlock()
    {
        for (int i = 0; i < _items.Length; i++)
        {
            _items[i].LockObject.SetActive(false);
        }
    }

    public void UpdateStars()
    {
        // Refreshes the stars and locks before playing the new-star effect.
        UpdateItems();
        StarEffect.PlayEffect();
    }

    public void UpdateRanks(int rank, string boardGcId)
    {
        if (_items == null)
        {
            return;
        }

        for (int i = 0; i < _items.Length; i++)
        {
            // Board ids are "BRally" followed by the item's LeaderboardId. The first matching item
            // gets the rank, and the loop stops there.
            string id = string.Format("BRally{0}", _items[i].LeaderboardId);
            if (id.Equals(boardGcId))
            {
                _items[i].SetScore(rank);
                break;
            }
        }
    }
	
	public void ButtonOpenLeaderboards()
    {
		// Shows the leaderboards only when a GameCenter instance exists, passing 0.
		if(GameCenter.Instance != null)
		{
			GameCenter.Instance.ShowLeaderboardsUI(0);
		}
    }
}
