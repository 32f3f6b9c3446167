/*
 * Looks up prices and makes purchases through AppStore by product id; a car's id is "car" followed
 * by its number. Every purchase goes through Buy. On success Buy counts the purchase in IAPDone,
 * runs the item's own unlock, saves the stats and sends an analytics event. On failure it only
 * shows an info pop-up, so no counter, unlock or save changes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Prices and purchases through the platform store. Any paid purchase also removes ads (IAPDone).
/// </summary>
public class UnityIAPManager : MonoBehaviour
{
    private const string NoAdsId = "noads";
    private const string ChapterId = "chapter3";
    private const string AllCarsId = "allcars";
    private const string CarPrefix = "car";

    public static UnityIAPManager Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public string GetCarPrize(int carId)
    {
        // For carId 3 the product id is "car3", the same one BuyCar uses.
        return AppStore.GetPrice(CarPrefix + carId);
    }

    public string GetChapterPrize()
    {
        return AppStore.GetPrice(ChapterId);
    }

    public string GetNoAdsPrize()
    {
        return AppStore.GetPrice(NoAdsId);
    }

    public string GetUnlockAllPrize()
    {
        return AppStore.GetPrice(AllCarsId);
    }

    public void BuyCar(int carId)
    {
        Buy(CarPrefix + carId, () =>
        {
            // The car is unlocked before either UI is told, so the pop-up or garage already sees
            // it as owned.
            CarModifier.Instance.UnlockCar(carId);
            // From the in-game car pop-up the purchase completes there; otherwise in the garage.
            if (MenuPopUpContainer.Instance.CarIapPopup.gameObject.activeSelf)
            {
                MenuPopUpContainer.Instance.CarIapPopup.GetComponent<CarIapUi>().BuyCompleted();
            }
            else if (FindObjectOfType<CarModifierUi>() != null)
            {
                FindObjectOfType<CarModifierUi>().PurchaseCar(carId);
            }
        });
    }

    /// <summary>
    /// Unlock all opens every car and chapter 3 (the chapter pop-up offers it next to chapter 3).
    /// </summary>
    public void BuyAllCars()
    {
        Buy(AllCarsId, () =>
        {
            CarModifier.Instance.UnlockAllCars();
            // Setting Chap3 to 1 is the same unlock that BuyChapter3 performs.
            SaveGame.Instance.Chap3 = 1;
            if (FindObjectOfType<CarModifierUi>() != null)
            {
                FindObjectOfType<CarModifierUi>().PurhaseAllCompleted();
            }
        });
    }

    public void BuyChapter3()
    {
        Buy(ChapterId, () => SaveGame.Instance.Chap3 = 1);
    }

    public void BuyNoAds()
    {
        // No-ads has no unlock of its own; the IAPDone increment in Buy is its whole effect.
        Buy(NoAdsId, () => { });
    }

    private void Buy(string productId, Action paid)
    {
        // AppStore.Purchase gives its result as a bool straight away, so the success path runs in
        // the same call.
        if (!AppStore.Purchase(productId))
        {
            MenuPopUpContainer.Instance.ShowInfoPopUp("Locale.PurchaseFailed");
            return;
        }
        // The increment and the paid action both come before the single SaveStats call, so both
        // changes are stored together.
        SaveGame.Instance.IAPDone++;
        paid();
        SaveGame.Instance.SaveStats();
        CustomAnalytics.Instance.CustomEvent(CustomAnalytics.PurhacedDone, new Dictionary<string, object> { { "ShopItemID", productId } });
    }
}
