using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
/*
    Starting 2.000 events per user session, Unity Analytics will log one of these errors: Exceeded individual user limit for all events per user session
        from Unity Dashboard
       
    Event	                                            Unique identifier	    Business Question
        Game Completed	                                        “GameCompleted”     Which levels are extremely easy or hard?
        Challenge stage completed	                            "ChallengeFriend"
        Challenge stage open in popup	                        "ChallengeFriendPopUp"
        Deeplink challenge link clicked	                        "ChallengeLinkOpen"
        An ad for a character that is otherwise locked is seen	“AD_Character”	    How effective are ads for unlocking locked characters & for coins?
        An ad for free coins/wheel spin is seen	                “AD_Coins”	        
        An ad for free star is seen	                            “AD_Star”	        
        An interstitial ad is seen	                            “AD_Interstitial”	    How effective of interstitial is and how often its watched?
        An video/button opportunity is given to see a video	    "AD_InterstitialForTries"	    How effective are ads in the "three tries left" event?
        An ad is seen during a treasure event	                “AD_Treasure”	
        User unlocks a character	                            "UnlockCharacter"	    Are users progressing through all aspects of the game satisfactory?
        User unlocks a world	                                "UnlockLevel"	        
        Player starts a level 	“LevelStart”	 Which characters are enjoyed 
        User buys an upgrade	“UpgradeCharacter”	 How much benefit do users get when using upgrades?	
        User shares an image	“Share”	Which socials are popular when sharing?	
        User enables treasure reminder	“TreasureReminderEnabled”	            Who is willing to get local notifications
        User clicks own promo	“CrossPromo”	                                Are cross promo's of any effective?
        User clicks own big promo	“CrossPromoBig”	 
        Own promo loaded	“CrossPromoOpen”	 
        Own promo button clicked	“CrossPromoOpenButton”	 
        User says he will review	“RequestReview”	                            How is the rating, and which are rating buttons used?
        User opened shop for coins	“OpenShopCoins”	 
        User bought a specific coin	“IAPDone”	[“ShopItemID”,string value] 
 */
public class CustomAnalytics : MonoBehaviour
{
	/// <summary>
	/// A const of reference type can only be null; used as the default for optional details.
	/// </summary>
	private const Dictionary<string, object> Empty = null;

	public static CustomAnalytics Instance { get; private set; }
	/// <summary>
	/// Event names sent to Unity Analytics; renaming one starts a new event on the dashboard. A
	/// session is limited to 2000 events.
	/// </summary>
	public static string GameCompleted = "GameCompleted";
	public static string RequestReview = "RequestReview";
	public static string AdCharacter = "AD_Character";		
	public static string AdCoins = "AD_Coins";			
	public static string AdStar = "AD_Star";			
	public static string AdInterstitial = "AD_Interstitial";
	public static string AdInterstitial2 = "AD_InterstitialForTries";
	public static string AdTreasure = "AD_Treasure";		
	public static string ChallengeDone = "ChallengeFriend";
	public static string ChallengeDonePopUp = "ChallengeFriendPopUp";
	public static string DeepLinkOpen = "ChallengeLinkOpen";
	public static string UnlockCharacter = "UnlockCharacter";
	public static string UnlockLevel = "UnlockLevel";
	public static string OpenShopCoins = "OpenShopCoins";
	public static string TreasureReminderEnabled = "TreasureReminderEnabled";
	public static string LevelStart = "LevelStart";
	public static string MissioModeStart = "MissioModeStart";
	public static string UpgradeCharacter = "UpgradeCharacter";
	public static string Share = "Share";
	public static string CrossPromo = "CrossPromo";					
	public static string CrossPromoBig = "CrossPromoBig";					
	public static string CrossPromoOpened = "CrossPromoOpen";			
	public static string CrossPromoOpenedButton = "CrossPromoOpenButton";
	public static string ResetDone = "Reset";
	public static string PurhacedDone = "IAPDone";

	/// <summary>
	/// The last instance to wake replaces Instance; it is not kept across scene loads here.
	/// </summary>
	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// With no details the event is sent by name only.
	/// </summary>
	public void CustomEvent(string eventName, Dictionary<string,object> details = Empty)
	{
		if (details == null)
		{
			Analytics.CustomEvent(eventName);
		}
		else
		{
			Analytics.CustomEvent(eventName, details);
		}
	}
}
