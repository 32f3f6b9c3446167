using System.Collections;
using System.Collections.Generic;
using Ricimi;
using UnityEngine;

/// <summary>
/// Lives in the menu scene and is kept across loads: shows and hides the registered menus by type
/// and hands over between the menus and a level.
/// </summary>
public class Main : MonoBehaviour
{
    public const string MainMenuName = "Init";

    /// <summary>The loading cover that FakeFadeIn shows; the level's start hides it.</summary>
    public GameObject LoadingCover;

    public static Main Instance { get; private set; }
    public string CurrentScene { get; set; }
    public bool InMenu { get; private set; } = true;

    private readonly List<ControllerBase> _menus = new List<ControllerBase>();

    private void Awake()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Once the menu has loaded, the no-ads pop-up opens as ShowNoAds opens it (in the language just
    /// picked) and closes by itself shortly after. A track scene started on its own (ContentLoader
    /// loaded this scene on top of it) is SceneLoader's Current after its Start: that level starts.
    /// </summary>
    private IEnumerator Start()
    {
        yield return null;
        MenuPopUpContainer.Instance.ShowNoAds();
        MenuPopUpContainer.Instance.ShowNoAdsFast();
        if (SceneLoader.Instance.Current != null) StartLevel();
    }

    public void AddMenuBase(ControllerBase menu)
    {
        _menus.Add(menu);
    }

    public void HideMenu(MenuType type)
    {
        foreach (ControllerBase menu in _menus)
            if (menu.Type == type) menu.gameObject.SetActive(false);
    }

    /// <summary>
    /// ShowMenu(MenuType.Main) is the way back from a level: the in-game menu goes first.
    /// </summary>
    public void ShowMenu(MenuType type)
    {
        if (type == MenuType.Main)
        {
            HideMenu(MenuType.Ingame);
            InMenu = true;
            AudioController.Instance.SwitchMusics(true);
        }
        foreach (ControllerBase menu in _menus)
            if (menu.Type == type) menu.gameObject.SetActive(true);
    }

    public void StartLevel()
    {
        InMenu = false;
        LoadingCover.SetActive(false);
        HideMenu(MenuType.Main);
        ShowMenu(MenuType.Ingame);
    }

    /// <summary>
    /// Closes the open menu pop-ups (they all live under MenuPopUpContainer) and drops their input
    /// panels.
    /// </summary>
    public void ClearPopUps()
    {
        foreach (Popup popup in MenuPopUpContainer.Instance.GetComponentsInChildren<Popup>())
            popup.Close();
        CustomInputController.Instance.ClearAllExceptMain();
    }

    public void FakeFadeIn()
    {
        LoadingCover.SetActive(true);
    }

    /// <summary>
    /// Resumes the game after an in-game pop-up closed; a pop-up opened from the menus paused
    /// nothing.
    /// </summary>
    public void ResumeGame(bool inMenu)
    {
        if (!inMenu) UIController.Instance.Resume();
    }
}
