/*
 * Plain data holders for store items, purchase save keys, Facebook friends and gifts, plus a
 * comparer that orders friends by score with the highest first. The classes hold public fields
 * only and have no behaviour of their own.
 */
using UnityEngine;
using System.Collections;

class FriendInfoSortByRank : System.Collections.Generic.IComparer<FacebookFriendInfo>
{

	// Implements IComparer interface
	public int Compare(FacebookFriendInfo a, FacebookFriendInfo b)
	{
		// A lower score for a returns 1, which sorts in descending order: scores 50 and 80 put 80
		// first. Equal scores return 0, so those friends keep no fixed order.
		if(a.score < b.score)
			return 1;

		if(a.score > b.score)
			return -1;

		return 0;
	}
}


public class StoreItemInfo
{
	public GameState.SaveKey saveKey;
	public string itemName;
	public FacebookStorePanel.FacebookStoreCategory storeCategory;
	public StoreItem.ItemType itemType;
	public string itemDescription;
	public int coinCost;
	public int grubCost;
	public bool isFlashSaleCandidate;
	public bool isHidden;
	public int materialIndex;
	
	public Vector2 thumbnailCoordsBottomLeft;
	public Vector2 thumbnailCoordsWidthHeight;
	
	public StoreItemInfo(){}
	
	/// <summary>
	/// Sets only these seven fields. isFlashSaleCandidate and isHidden stay false, materialIndex
	/// stays 0, and both thumbnail vectors stay zero until they are assigned separately.
	/// </summary>
	public StoreItemInfo(	GameState.SaveKey saveKey,
							string itemName,
							FacebookStorePanel.FacebookStoreCategory storeCategory,
							StoreItem.ItemType itemType, 
							string itemDescription,
							int coinCost,
							int grubCost)
	{
		this.saveKey = saveKey;
		this.itemName = itemName;
		this.storeCategory = storeCategory;
		this.itemType = itemType;
		this.itemDescription = itemDescription;
		this.coinCost = coinCost;
		this.grubCost = grubCost;
	}
}


public class PurchaseSaveInfo
{
	public GameState.SaveKey saveKey;
	public SaveKeyDataType dataType;
	
	public PurchaseSaveInfo(GameState.SaveKey saveKey, SaveKeyDataType dataType)
	{
		this.saveKey = saveKey;
		this.dataType = dataType;
	}
}


/// <summary>
/// This class handles all the friend data
/// </summary>
public class FacebookFriendInfo 
{
	public string name;
	public string facebookId;
	public string picUrl;
	public string squarePicUrl;
	public long score;
	public long longestRun;
	public long totalDistance;
	public int level;	
	public bool isGiftable;
	
	public Texture2D squarePicTexture;
	
	public FacebookFriendInfo(){}
}


public class GiftInfo
{
	/// <summary>
	/// Until they are filled in, the string fields stay empty, giftId stays -1 and quantity stays
	/// 0.
	/// </summary>
	public string 	id 			= string.Empty;
	public string 	senderId 	= string.Empty;
	public string 	sendDate 	= string.Empty;
	public int		giftId		= -1;
	public int		quantity	= 0;
	
	public GiftInfo(){}
}
