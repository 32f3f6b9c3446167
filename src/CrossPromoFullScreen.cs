/*
 * Shows a full-screen cross-promo popup only when a promo outranks the highest priority already
 * shown, which is kept in saved data under "PromoRun". Start hides the popup and loads that value,
 * using -2 when nothing is saved. ShowPromo picks a promo and opens it. OpenPromo closes the popup
 * and passes the chosen details to CrossPromo.
 */
using System.Collections.Generic;
using System.Linq;
using Ricimi;
using UnityEngine;
using UnityEngine.UI;

public class CrossPromoFullScreen : MonoBehaviour {

    public static CrossPromoFullScreen Instance { get; private set; }

    public GameObject Content;
    public RawImage PromoImage;

    private Image _img;

    void Start()
    {
        _img = GetComponent<Image>();
        Content.SetActive(false);
        _img.enabled = false;
        // -2 marks that no value has been saved yet.
        _promoRun = GameDataController.Exists("PromoRun") == false ? -2 : GameDataController.Load<int>("PromoRun");
        Instance = this;
    }

    private void OpenBigPromo(CrossPromo.PromoDetails pd)
    {
        PromoImage.texture = pd.ImageLarge;
        Content.GetComponent<Popup>().Open();
        GetComponent<MenuPanel>().Activate();
        _img.enabled = true;
    }

    private int _promoRun;
    
    private CrossPromo.PromoDetails _details;

    public void ShowPromo(List<CrossPromo.PromoDetails> promos)
    {
		// While _promoRun is -2, every call this session only saves -1 and shows nothing.
		if (_promoRun == -2)
		{
			GameDataController.Save (-1, "PromoRun");
			return;
		}

        if (DeviceSettings.RunningOnTV == true) return;

        // -1 means nothing shown yet, so any priority above 0 qualifies.
        int priority = _promoRun == -1 ? 0 : _promoRun;

        int priorityIndex = 0;

        var sorted = promos.OrderByDescending(o => o.Priority).ToList();

        bool anythingFound = false;


        // Example: saved 3, priorities sorted as 5, 4, 2. The 5 beats 3 and is picked, then 4 no
        // longer beats 5, so the first qualifying entry wins.
        for (int i = 0; i < sorted.Count; i++)
        {
            if (sorted[i].Priority > -1 &&
                sorted[i].Priority > priority &&
                sorted[i].ImageLarge != null)
            {
                priority = sorted[i].Priority;
                priorityIndex = i;
                anythingFound = true;
            }
        }

        if (sorted[priorityIndex].ImageLarge == null || DeviceSettings.RunningOnTV)
        {
            return;
        }


        _details = sorted[priorityIndex];

        if (anythingFound == false)
        {
           return;
        }

        OpenBigPromo(sorted[priorityIndex]);
        // Only a promo with a higher priority can show after this.
        GameDataController.Save(priority, "PromoRun");
    }

    public void Close()
    {
        AudioController.Instance.Play(AudioTag.AudioTagEffect.Button);
        GetComponent<MenuPanel>().Activate();
        Content.GetComponent<Popup>().Close();
        _img.enabled = false;
        CustomInputController.Instance.PopPanel();
    }

    public void OpenPromo()
    {
        Close();
        CrossPromo.Instance.OpenPromoFromButton(_details);
        CustomAnalytics.Instance.CustomEvent(CustomAnalytics.CrossPromoBig);
    }
}
