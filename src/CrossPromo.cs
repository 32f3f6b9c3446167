using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's own cross-promotion: hands its promos to the full-screen promo once the menus are up;
/// CrossPromoFullScreen picks the best one above the last shown priority.
/// </summary>
public class CrossPromo : MonoBehaviour
{
    [Serializable]
    public class PromoDetails
    {
        public int Priority;
        public Texture ImageLarge;
        public string Link;
    }

    public List<PromoDetails> Promos = new List<PromoDetails>();

    public static CrossPromo Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>Waits a frame, so every Start (the full screen's, the main panel's) has run.</summary>
    private IEnumerator Start()
    {
        yield return null;
        if (Promos.Count > 0) CrossPromoFullScreen.Instance.ShowPromo(Promos);
    }

    public void OpenPromoFromButton(PromoDetails promo)
    {
        Application.OpenURL(promo.Link);
    }
}
