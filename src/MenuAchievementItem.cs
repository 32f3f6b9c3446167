/*
 * Fills one achievement row with its number, title, target multiplier and progress. For hidden
 * achievements the multiplier shows "?" and the progress text stays empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAchievementItem : MonoBehaviour
{
	// Reference to the UI elements in the menu item.
	public Text TrackNumber, MultiplierText, HeaderText, FillText;
	public GameObject LockObject, UnlockedObject;

	private float _playEffect;

	public void UpdateDetails(AchievementController.LocalAchievement la, int counter)
    {
		TrackNumber.text = string.Format("{0}", counter + 1);
		HeaderText.text = la.Description;
		MultiplierText.text = !la.IsHidden ? string.Format("{0}X", la.CompletionValue) : "?";
		// Replaces the raw description set above with the localized text for that key.
		LocalizationLoader.Instance.SetText(HeaderText, la.Description);

		if (la.Achieved) {
			LockObject.SetActive(false);
			UnlockedObject.SetActive(true);
			FillText.text = !la.IsHidden ? string.Format("{0}/{1}", la.CompletionValue, la.CompletionValue) : string.Empty;
		}
		else {
			LockObject.SetActive(true);
			UnlockedObject.SetActive(false);
			// Progress is clamped to the target: a value of 12 with a target of 10 shows "10/10".
			FillText.text = la.IsHidden ? string.Empty : string.Format("{0}/{1}", la.Value > la.CompletionValue ? la.CompletionValue : la.Value, la.CompletionValue);
		}
	}
}
