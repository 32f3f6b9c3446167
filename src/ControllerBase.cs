/*
 * Base for menu controllers. Each one starts hidden, registers with Main when Main exists, and
 * persists across scene loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerBase : MonoBehaviour
{
	public MenuType Type;

	//debug because the way things boot up right now.
	public GameObject DebugEventSystem;

	public virtual void Awake()
	{
		gameObject.SetActive(false);
		if(Main.Instance != null)
			Main.Instance.AddMenuBase(this);

		DontDestroyOnLoad(gameObject);
	}	

	public void DisablePanel(GameObject panel)
	{
		// The panel must carry a MenuPanel, because GetComponent returns null otherwise and the
		// call below would throw.
		MenuPanel mp = panel.GetComponent<MenuPanel>();
		mp.Activate(false);

		// Passing true also collects Buttons on inactive children.
		var buttons = panel.GetComponentsInChildren<Button>(true);

		foreach(Button b in buttons)
			b.interactable = false;

	}

	public void EnablePanel(GameObject panel)
	{
		// Only makes the buttons interactable again; the MenuPanel is not reactivated.
		var buttons = panel.GetComponentsInChildren<Button>(true);

		foreach(Button b in buttons)
			b.interactable = true;
	}
}
