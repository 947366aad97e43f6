/*
 * Configures one purchasable entry on the more-coins screen. Awake needs a UIActionBtn on this
 * object or a child, registers OnInput with it, and then fills ProductID and Amount. It finds
 * these values by using Type's enum position as an index into two parallel static tables. Those
 * values overwrite anything set in the Inspector. The static CoinsUpdated and GrubsUpdated events
 * let other classes react whenever FireEventCoinsUpdated or FireEventGrubsUpdated is called.
 */
using UnityEngine;

public class MoreCoinsItem : MonoBehaviour 
{
	public CurrencyType currencyType;
	public string ProductID;
	public int Amount;
	public string NookServiceID;
	public string NookInAppSecret;
	public string FortumoServiceID;
	public string FortumoInAppSecret;
	public bool FortumoCarrierBillingOnly;
	public PurchaseType Type;
	public GameObject Icon;
    UIActionBtn button;
	public SpriteText priceDisplay;
	public delegate void ItemEventHandler();
	public GameObject boughtDisplay;
	public GameObject buyButton;

	public SpriteText DescriptionText;


    /// <summary>
    /// Entries must stay in the same order as PurchaseType, because Awake indexes this array by the
    /// enum's integer value.
    /// </summary>
    public static string[] ProductIDs = new string[]
    {
        "LikeSurvivalRun",
        "LikeF84Games",
		"com.f84games.survivalrun.newcoinpack0",
		"com.f84games.survivalrun.newcoinpack1",
		"com.f84games.survivalrun.newcoinpack2",
		"com.f84games.survivalrun.newcoinpack3",
		"com.f84games.survivalrun.newcoinpack4",
		"com.f84games.survivalrun.newcoinpack5",
		"com.f84games.survivalrun.grubpack0",
		"com.f84games.survivalrun.grubpack1",
		"com.f84games.survivalrun.grubpack2",
		"com.f84games.survivalrun.grubpack3",
		"com.f84games.survivalrun.grubpack4",
		"com.f84games.survivalrun.grubpack5",
		"com.f84games.survivalrun.cloner0",
		"com.f84games.survivalrun.cloner1",
		"com.f84games.survivalrun.rib3",
		"com.fortumo.survivalrun.coins",
		"com.fortumo.survivalrun.grubs",
		"com.vungle.survivalrun.grubs"
		};
	
	/// <summary>
	/// Parallel to ProductIDs and PurchaseType. For example, GrubPack1 is index 9, which gives 12.
	/// </summary>
	static int[] ProductAmounts = new int[]
    {
		500,
		500,
		10000,
		75000,
		200000,
		500000,
		1500000,
		4000000,
		2,
		12,
		30,
		70,
		200,
		500,
		0,
		0,
		0,
		0,
		0,
		0
    };

	void Awake()
	{
		button = GetComponentInChildren<UIActionBtn>();
		button.AddInputDelegate(OnInput);
		
		// A Type whose integer value lies outside either array throws IndexOutOfRangeException
		// here.
		ProductID = ProductIDs[(int)Type];
        Amount = ProductAmounts[(int)Type];
	}
	
	void OnInput(ref POINTER_INFO ptr)
	{
		if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP)
	    {	
		}
	}
	
	public enum PurchaseType
	{
		LikeSurvivalRun,
		LikeF84Games,
		CoinPack0,
		CoinPack1,
		CoinPack2,
		CoinPack3,
		CoinPack4,
		CoinPack5,
		GrubPack0,
		GrubPack1,
		GrubPack2,
		GrubPack3,
		GrubPack4,
		GrubPack5,
		Cloner0,
		Cloner1,
		Rib,
		FortumoCoins,
		FortumoGrubs,
		VungleVideoGrubs
	};
	
	
	// allow other classes to update while the item is open
	public static event ItemEventHandler CoinsUpdated;
	public static event ItemEventHandler GrubsUpdated;
	
	
	public enum CurrencyType
	{
		Coins,
		Grubs
	}
	
	public static void FireEventCoinsUpdated()
	{
		// The null check avoids a NullReferenceException when no handler has subscribed.
		if(CoinsUpdated != null)
      	{
      		CoinsUpdated();
      	}
	}
	
	public static void FireEventGrubsUpdated()
	{
		if(GrubsUpdated != null)
      	{
      		GrubsUpdated();
      	}
	}
}
