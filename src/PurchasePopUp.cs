/*
 * Popup selling no-ads and unlock-all purchases through UnityIAPManager, whose price strings fill
 * the two texts on each enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopUp : MonoBehaviour
{
    public Text AllPrize;
    public Text NoAdsPrize;

    private void OnEnable()
    {
        AllPrize.text = UnityIAPManager.Instance.GetUnlockAllPrize();
        NoAdsPrize.text = UnityIAPManager.Instance.GetNoAdsPrize();
    }

    /// <summary>
    /// Both buttons run the same steps: a sound, the purchase call, a haptic pulse when the Haptics
    /// setting is on, and then closing the popup as soon as the purchase call returns.
    /// </summary>
    public void ButtonNoAds()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star3);
        UnityIAPManager.Instance.BuyNoAds();
        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
        GetComponent<Ricimi.Popup>().Close();
    }

    public void ButtonUnlockAll()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star3);
        UnityIAPManager.Instance.BuyAllCars();
        if (SettingsController.Instance.Haptics)
        {
            TapticPlugin.TapticManager.Impact(TapticPlugin.ImpactFeedback.Medium);
        }
        GetComponent<Ricimi.Popup>().Close();
    }
}
