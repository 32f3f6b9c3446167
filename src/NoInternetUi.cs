/*
 * Runs a no-internet popup that offers a no-ads purchase and closes itself once a purchase is
 * recorded or the network returns. OnEnable resets state and hides the close button. Update shows
 * that button after 2.5 s of unscaled time and checks the closing conditions every frame.
 * ButtonClose closes the popup and resumes through UIController.
 */
using Ricimi;
using UnityEngine;
using UnityEngine.UI;

public class NoInternetUi : MonoBehaviour
{
    public Text NoAdsPrizeText;
    public GameObject CloseButton;
    private bool _closing;

    private float _closingTimer = 0f;

    private void OnEnable()
    {
        _closing = false;
        NoAdsPrizeText.text = UnityIAPManager.Instance.GetNoAdsPrize();
        CloseButton.SetActive(false);
        _closingTimer = 2.5f;
    }

    public void ButtonBuyNoAds()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
        UnityIAPManager.Instance.BuyNoAds();
    }

    public void ButtonClose()
    {
        // While the device is online, Update calls this every frame. The flag stops the popup from
        // closing and resuming more than once.
        if (_closing)
        {
            return;
        }

        _closing = true;
        GetComponent<Popup>().Close();
        UIController.Instance.ClearRestarttingOnNoInterenetPopUp();
        UIController.Instance.Resume();
    }

    void Update()
    {
        if (_closingTimer > 0f)
        {
            _closingTimer -= Time.unscaledDeltaTime;
            if (_closingTimer <= 0f)
            {
                CloseButton.SetActive(true);
            }
        }
        if ((_closing == false && SaveGame.Instance.IAPDone>0)||  Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (SaveGame.Instance.IAPDone > 0)
            {
                AudioController.Instance.Play(AudioTag.AudioTagEffect.LevelUnlock);
            }

            ButtonClose();
        }
    }
}
