/*
 * Shows how many free-coin offers still need attention and moves the whole counter far back along
 * z when none do. OnEnable refreshes on every enable after the first, and on the first only if
 * updateOnFirstRun is set. updateCounter recomputes only when the coin or grub totals have changed
 * since its last run.
 */
using UnityEngine;

public class MoreCoinsCounter : MonoBehaviour
{
	public SpriteText countText;
	/// <summary>
	/// The -1 starting values make the first updateCounter call run unless both totals happen to
	/// equal -1.
	/// </summary>
	long lastCoinCheckValue = -1;
	long lastPremiumCheckValue = -1;
	public bool updateOnFirstRun = false;
	
	bool firstRun=true;
	
	void OnEnable()
	{
		if(!firstRun || updateOnFirstRun)
		{
		 	updateCounter();
		}
		
		if(firstRun)
		{
			firstRun = false;
		}
	}
	
	public void updateCounter()
	{
		// don't update the counter if nothing has changed
		if(lastCoinCheckValue == GameState.Instance.Coins &&
		   lastPremiumCheckValue == GameState.Instance.GrubCount)
		{
			return;
		}
		
		lastCoinCheckValue = GameState.Instance.Coins;
		lastPremiumCheckValue = GameState.Instance.GrubCount;

		int numFree = 0;

		if( !GameState.Instance.IsLikedOnFacebook )
		{
			++numFree;
		}

		if( !GameState.Instance.LikedF84GamesOnFacebook )
		{
			++numFree;
		}
		
		if( VungleManager.instance.hasAvailableRewards() )
		{
			++numFree;
		}

		countText.Text = numFree.ToString();

		// hide this entire counter in the case that nothing needs attention
		Vector3 pos = gameObject.transform.localPosition;
		// Example: both Facebook likes done and no Vungle rewards leaves numFree at 0, so z
		// becomes 1000; any pending offer gives -0.5.
		pos.z = (numFree == 0)?1000:(-0.5f);
		gameObject.transform.localPosition = pos;
	}
}
