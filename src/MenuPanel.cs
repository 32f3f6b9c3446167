/*
 * A menu panel that shows or hides its content and, when it is switched on, passes its input
 * objects to CustomInputController with the first object selected. Awake applies the IsActive
 * value from the inspector, logs the panel's hierarchy and adjusts some named children.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuPanel : MonoBehaviour 
{
	public bool IsActive;
	public GameObject ActiveContent;
	public CustomInputController.InputButtons Inputs;

	public virtual void Awake()
	{
		// Applies the serialized IsActive state at load. No focus is set if CustomInputController
		// does not exist yet.
		Activate(IsActive);
        Debug.Log("当前对象名字=="+transform.name);
        // The true argument includes inactive children, so a GCButton is hidden and Locale.Unlock
        // is retitled even under inactive parents.
        Transform[] trans = transform.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < trans.Length; i++)
            {
                Debug.Log("当前面板==" + trans[i].name + "=i=" + i);

                if (trans[i].name == "Text")
                {
                    Debug.Log(trans[i].GetComponent<Text>().text);
                }
                if (trans[i].name == "text")
                {
                    Debug.Log(trans[i].GetComponent<Text>().text);
                }
                if (trans[i].name == "GCButton")
                {
                    trans[i].gameObject.SetActive(false);
                }

                if (trans[i].name == "Locale.Unlock")
                {
                    // Sets a fixed string for this label.
                    trans[i].GetComponent<Text>().text = "未解锁";
                }
                if (trans[i].name == "UnlockedObject")
                {
                    // This search passes no argument, so it skips inactive children, unlike the
                    // outer search.
                    Transform[] transUnlocked = trans[i].GetComponentsInChildren<Transform>();
                    for (int j = 0; j < transUnlocked.Length; j++)
                    {
                        Debug.Log("已解锁==" + transUnlocked[j].name + "=j=" + j);
                        if (transUnlocked[j].name == "Title")
                        {
                            Debug.Log(transUnlocked[j].GetComponent<Text>().text);
                        }
                        if (transUnlocked[j].name == "Text")
                        {
                            Debug.Log(transUnlocked[j].GetComponent<Text>().text);
                        }
                        if (transUnlocked[j].name == "text")
                        {
                            Debug.Log(transUnlocked[j].GetComponent<Text>().text);
                        }
                        if (transUnlocked[j].name == "Header")
                        {
                            Debug.Log(transUnlocked[j].GetComponent<Text>().text);
                        }
                    }
                }
                
            }
    }
    /// <summary>
    /// The force parameter is not read here.
    /// </summary>
    public virtual void Activate(bool enable = true, bool force = false)
    {
        IsActive = enable;
        if (ActiveContent != null)
        {
            ActiveContent.SetActive(enable);
        }
        // Focus changes only when the panel is being enabled, has at least one input object and
        // the controller exists. Disabling the panel leaves the current focus untouched.
        if(IsActive && Inputs != null && Inputs.InObjects != null && Inputs.InObjects.Length > 0 && CustomInputController.Instance != null) {
            CustomInputController.Instance.SetCurrentButtons(this, 0);
            // Panels marked InMenu.No also reset the controller's panels to the main one after
            // taking focus.
            if(Inputs.InMenu == CustomInputController.InMenu.No)
                CustomInputController.Instance.ClearAllExceptMain();
        }
    }
}
