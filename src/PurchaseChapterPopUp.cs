/*
 * Popup offering a chapter unlock and an unlock-all purchase, with prices filled from
 * UnityIAPManager on enable. Each button plays a sound, starts the purchase, gives optional haptic
 * feedback and closes the popup. Update cycles a preview image through Chapter3Sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseChapterPopUp : MonoBehaviour
{
    public Text AllPrize;
    public Text ChapterPrize;
    public Image Chapter3Image;
    public Sprite[] Chapter3Sprites;
    
    private int _imageIndex;
    private float _timer = 0.75f;

    private void OnEnable()
    {
        AllPrize.text = UnityIAPManager.Instance.GetUnlockAllPrize();
        ChapterPrize.text = UnityIAPManager.Instance.GetChapterPrize();
    }

    public void ButtonChapter3()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Star3);
        UnityIAPManager.Instance.BuyChapter3();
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

    void Update()
    {
        // Scaled time drives the cycle and the timer starts at 0.75, so the first swap comes after
        // 1.25 s and later ones every 2 s. With three sprites the index runs 1, 2, 0, 1. OnEnable
        // does not reset the timer or the index.
        _timer += Time.deltaTime;
        if (_timer > 2f)
        {
            _timer = 0;
            _imageIndex++;
            if (_imageIndex > Chapter3Sprites.Length - 1)
            {
                _imageIndex = 0;
            }

            Chapter3Image.sprite = Chapter3Sprites[_imageIndex];
        }
    }
}
