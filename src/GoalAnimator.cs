using System.Globalization;
using UnityEngine;

/// <summary>
/// The text shown over the car at the start, on each lap and at the finish; its Animator plays "Show".
/// </summary>
public class GoalAnimator : MonoBehaviour
{
    public TextMesh Label;

    /// <summary>
    /// A "Locale.*" key, or plain text such as "LAP 2" (shown as it is).
    /// </summary>
    public void ShowAnimation(string text)
    {
        Label.text = LocalizationLoader.Instance.GetText(text, true);
        LocalizationLoader.Instance.SetTextFont(Label);
        GetComponent<Animator>().Play("Show", -1, 0f);
    }

    /// <summary>
    /// The lap against the ghost: "-0.52" when ahead of it, "+1.20" when behind.
    /// </summary>
    public void ShowAnimationWithTime(float diff)
    {
        ShowAnimation(diff.ToString("+0.00;-0.00", CultureInfo.InvariantCulture));
    }
}
