using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary> Generates a scroll list of achievements. Must hold achievements in memory before try to load or generate list.</summary>
public class MenuAchievementScrollList : MonoBehaviour
{
	// Each instantiate will use this menu item as a base.
	public MenuAchievementItem MenuItem;
	private MenuAchievementItem[] _items;

	public ScrollRect Scroller;
	private RectTransform _contentRect;
	private MenuPanel _panel;
	private int _panelId = 0;
	private int _lastItem;
	public MenuPanel _topPanel;
	private Vector3 _scrollTarget = Vector3.zero;
	private bool _moveUsed;

	public GameObject GcButton;
	private bool _gcButtonSet;

	private void Awake()
	{
		_contentRect = MenuItem.transform.parent.GetComponent<RectTransform>();
	}

	/// <summary>
	/// Rebuilds the list on every enable; clones are found by the "Clone" that Instantiate adds to
	/// their names.
	/// </summary>
	private void OnEnable()
	{
		// Run through the menu items currently shown in the list.
		// Destroy any spawned clones and states.
		foreach (MenuAchievementItem item in MenuItem.transform.parent.GetComponentsInChildren<MenuAchievementItem>()) {
			if (item.gameObject.name.Contains("Clone")) {
				Destroy(item.gameObject);
			}
		}

		// Initialise the list of menu items.
		int counter = AchievementController.Instance.Achievements.Count;
		// An empty achievement list leaves _items empty, and MoveScroller then indexes _items[0]
		// and throws.
		_items = new MenuAchievementItem[counter];

		// Retrieve the panel script component and set it to have all the input objects to be activated in another script.
		_panel = GetComponent<MenuPanel>();
		// Item i matches input slot i, so the controller's selected index maps straight to _items.
		_panel.Inputs.InObjects = new GameObject[counter];

		// For each item in the achievement list load that achievement and instantiate a new menu item for it, update the menu item to reflect it.
		// Store the menu item in list of menu items and in the input object array of the menu panel.
		for (int i = 0; i < counter; i++) {
			AchievementController.LocalAchievement la = AchievementController.Instance.Achievements[i];
			MenuAchievementItem mai = Instantiate(MenuItem, MenuItem.transform.parent);
			mai.UpdateDetails(la, i);
			mai.gameObject.SetActive(true);
			_panel.Inputs.InObjects[i] = mai.gameObject;
			_items[i] = mai;
		}

		// Now all menu items are loaded into the list have the base item disabled as it will be hidden behind the masked object.
		MenuItem.gameObject.SetActive(false);

		// Scroll this list to the top if it needs to be scrolled.
		StartCoroutine(MoveScroller());
	}

	private IEnumerator MoveScroller()
	{
		// The ~0.15 s wait counts each frame's unscaled delta, so it also ends while time stands still.
		float waitTime = 0f;
		while (waitTime <= .15f) {
			waitTime += Time.unscaledDeltaTime;
			yield return null;
		}

		if (_items != null)
			StoreSelectedLevelPosition(_items[0].transform.position);
	}

	private void Update()
	{
		if (_panel == null || !_panel.IsActive) {
			return;
		}

		if (!_gcButtonSet) {
			_gcButtonSet = true;
			if (DeviceSettings.RunningOnTV) {
				GcButton.SetActive(false);
				// On TV only the first top-panel input is kept, once per component lifetime.
				GameObject firstInput = _topPanel.Inputs.InObjects[0];
				_topPanel.Inputs.InObjects = new GameObject[1];
				_topPanel.Inputs.InObjects[0] = firstInput;
			}
		}

		// If the master panel is the one being used and the currently selected item is different from the last, update the scroller depending on that item.
		if (_panelId == 0 && _lastItem != CustomInputController.Instance.GetSelected()) {
			_lastItem = CustomInputController.Instance.GetSelected();
			// The item centred is clamped to 1..Length-2, so the ends stop scrolling one short;
			// fewer than three items give an out-of-range index.
			Vector2 position = Scroller.transform.InverseTransformPoint(_contentRect.position) - Scroller.transform.InverseTransformPoint(_items[Mathf.Min(Mathf.Max(1, _lastItem), _items.Length-2)].transform.position);
			_scrollTarget =  position;
			_scrollTarget.y = _contentRect.anchoredPosition.y;
			_moveUsed = true;
		}
		// _moveUsed blocks repeats until every direction and the vertical axis are released below
		// 0.1.
		if (!_moveUsed && !CustomInputController.Instance.MoveUsed)
			if (Input.GetButtonDown("Up") || Input.GetAxisRaw("Vertical") >  0.9f) MoveUp();
		if (!_moveUsed && !CustomInputController.Instance.MoveUsed)
			if (Input.GetButtonDown("Down") || Input.GetAxisRaw("Vertical") < -0.9f) MoveDown();

		if (!Input.GetButton("Down") && !Input.GetButton("Up") && !Input.GetButton("Left") && !Input.GetButton("Right") && Mathf.Abs(Input.GetAxisRaw("Vertical")) < .1f)
			_moveUsed = false;

		// If there has been target position sent to this method move the scroller to that position.
		if (_scrollTarget != Vector3.zero)
			_contentRect.anchoredPosition = Vector3.Lerp(_contentRect.anchoredPosition, _scrollTarget, Time.deltaTime * 15f);

		if (Input.GetMouseButtonDown(0))
			_scrollTarget = Vector3.zero;
	}

	/// <summary>
	/// Toggles between the list (0) and the top panel (-1); the list regains focus on its last
	/// selected item.
	/// </summary>
	public void MoveDown()
	{
		_moveUsed = true;
		if (_panelId == -1) {
			_panelId = 0;
			CustomInputController.Instance.SetCurrentButtons(_panel, _lastItem);
		} else {
			_panelId = -1;
			CustomInputController.Instance.SetCurrentButtons(_topPanel, 0);
		}
	}

	public void MoveUp()
	{
		_moveUsed = true;
		if (_panelId == 0) {
			_panelId = -1;
			CustomInputController.Instance.SetCurrentButtons(_topPanel, 0);
		} else if (_panelId == 1) {
			_panelId = 0;
			CustomInputController.Instance.SetCurrentButtons(_panel, _lastItem);
		}
		else {
			_panelId = 0;
			CustomInputController.Instance.SetCurrentButtons(_panel, _lastItem);
		}
	}

	private void StoreSelectedLevelPosition(Vector3 target)
	{
		Vector2 position = Scroller.transform.InverseTransformPoint(_contentRect.position) - Scroller.transform.InverseTransformPoint(target);
		position.y = _contentRect.anchoredPosition.y;
		_contentRect.anchoredPosition = position;
	}

	public void ButtonOpenAchievements()
	{
		if (GameCenter.Instance != null)
			GameCenter.Instance.ShowAchievementsUI();
	}
}
