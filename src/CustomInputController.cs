using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu navigation with keys, pad or TV remote over a stack of MenuPanels, the top one current:
/// left/right move the selection over its InObjects (up/down belong to the scroll lists' rows),
/// Submit presses the selected button and Cancel the panel's CloseAction.
/// </summary>
public class CustomInputController : MonoBehaviour
{
    [Serializable]
    public class InputButtons
    {
        public GameObject[] InObjects;
        public Button CloseAction;
        /// <summary>No: a root panel; activating it drops every panel but the first.</summary>
        public InMenu InMenu;
    }

    public enum InMenu { No, Yes }

    public enum InputMenu { CarSelect, Other }

    public static CustomInputController Instance { get; private set; }

    /// <summary>A move is held; the scroll lists wait for its release.</summary>
    public bool MoveUsed { get; private set; }

    private readonly List<MenuPanel> _panels = new List<MenuPanel>();
    private readonly List<int> _selected = new List<int>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Pushes the panel, or when it is already on the stack drops the panels above it.
    /// </summary>
    public void SetCurrentButtons(MenuPanel panel, int index)
    {
        int at = _panels.IndexOf(panel);
        if (at < 0)
        {
            _panels.Add(panel);
            _selected.Add(index);
        }
        else
        {
            Keep(at + 1);
            _selected[at] = index;
        }
    }

    public void PopPanel()
    {
        Keep(Math.Max(1, _panels.Count - 1));
    }

    public void ClearAllExceptMain()
    {
        Keep(1);
    }

    private void Keep(int count)
    {
        if (_panels.Count <= count) return;
        _panels.RemoveRange(count, _panels.Count - count);
        _selected.RemoveRange(count, _selected.Count - count);
    }

    public int GetSelected()
    {
        return _selected.Count > 0 ? _selected[_selected.Count - 1] : 0;
    }

    public InputMenu GetCurrentMenu()
    {
        return _panels.Count > 0 && _panels[_panels.Count - 1].gameObject == MenuPopUpContainer.Instance.CarPopup.gameObject
            ? InputMenu.CarSelect : InputMenu.Other;
    }

    private void Update()
    {
        // A pop-up that closed itself without PopPanel leaves its panel on top: it is dropped first.
        while (_panels.Count > 1 && !_panels[_panels.Count - 1].gameObject.activeInHierarchy)
        {
            Keep(_panels.Count - 1);
        }
        int top = _panels.Count - 1;
        if (top < 0 || !_panels[top].gameObject.activeInHierarchy) return;
        InputButtons inputs = _panels[top].Inputs;
        float x = Input.GetAxisRaw("Horizontal");
        int move = Input.GetKey(KeyCode.RightArrow) || Input.GetButton("Right") || x > 0.5f ? 1
            : Input.GetKey(KeyCode.LeftArrow) || Input.GetButton("Left") || x < -0.5f ? -1 : 0;
        if (move != 0 && !MoveUsed && inputs.InObjects != null)
        {
            // Skips hidden objects; stops at the ends.
            for (int i = _selected[top] + move; i >= 0 && i < inputs.InObjects.Length; i += move)
            {
                if (inputs.InObjects[i] != null && inputs.InObjects[i].activeInHierarchy)
                {
                    _selected[top] = i;
                    break;
                }
            }
        }
        MoveUsed = move != 0;

        if (Input.GetButtonDown("Submit") && inputs.InObjects != null && _selected[top] < inputs.InObjects.Length && inputs.InObjects[_selected[top]] != null)
        {
            Button button = inputs.InObjects[_selected[top]].GetComponentInChildren<Button>();
            if (button != null && button.interactable) button.onClick.Invoke();
        }
        else if (Input.GetButtonDown("Cancel") && inputs.CloseAction != null)
        {
            inputs.CloseAction.onClick.Invoke();
        }
    }
}
