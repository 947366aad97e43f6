/*
 * Holds a currency reward and builds its label from the amount and the lowercased, localized
 * currency name.
 */
using UnityEngine;

public class CurrencyReward : MonoBehaviour
{
	public GameObject icon;
	public MoreCoinsItem.CurrencyType currency;	
	public int amount;
	 
	public string itemName
	{
		get
		{
			// Any currency other than Coins is labelled with the grubs text.
			return amount.ToString() + " " + (currency == MoreCoinsItem.CurrencyType.Coins ? Localization.instance.Get("Generic.Coins").ToLowerInvariant() : Localization.instance.Get("Generic.Grubs").ToLowerInvariant());
		}
	}
}
