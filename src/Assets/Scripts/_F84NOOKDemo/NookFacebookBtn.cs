/*
 * On NOOK builds running on Android or the Windows editor, this adds Facebook like rows and their
 * title row to a store list, and pays a coin reward when a like row is tapped. Start inserts each
 * like row not yet rewarded near the top of the list, and inserts the title row while any like is
 * still outstanding. OnInput grants coins, saves, removes the row and opens the matching Facebook
 * page. Once both likes are done, the title row is removed too.
 */
using UnityEngine;

public class NookFacebookBtn : MonoBehaviour {

	public enum LinkType {SurvivalRun, F84Games, FreeCoinsTitle};
	public UIScrollList storeList;
	public UIActionBtn facebookBtn;
	public SpriteText CoinText;
	public GameObject FreeCoinsTitleObject;
	public IUIListObject FreeCoinsText;
	private IUIListObject facebookListObject;
	public LinkType linkType;
	// Use this for initialization
	void Start () {
		if(!GameState.NOOK) return;
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor){
			if((!GameState.Instance.IsLikedOnFacebook && linkType == LinkType.SurvivalRun) ||
			   (!GameState.Instance.LikedF84GamesOnFacebook && linkType == LinkType.F84Games)){
				facebookListObject = gameObject.GetComponent(typeof(IUIListObject)) as IUIListObject;
				FreeCoinsText = FreeCoinsTitleObject.GetComponent(typeof(IUIListObject)) as IUIListObject;
				// A like row goes just below the title when the title already heads the list, and
				// at the top otherwise.
				if(storeList.GetItem(0) == FreeCoinsText){
					storeList.InsertItem( facebookListObject, 1 );
				}
				else{
					storeList.InsertItem( facebookListObject, 0 );
				}
				// Only rows that were inserted listen for taps.
				facebookBtn.AddInputDelegate(OnInput);
			}
			if(linkType == LinkType.FreeCoinsTitle){
				if(!GameState.Instance.IsLikedOnFacebook || !GameState.Instance.LikedF84GamesOnFacebook){
					facebookListObject = gameObject.GetComponent(typeof(IUIListObject)) as IUIListObject;
					storeList.InsertItem( facebookListObject, 0 );
				}
			}
		}
	}

	void OnInput(ref POINTER_INFO ptr){
		if(ptr.evt == POINTER_INFO.INPUT_EVENT.TAP){
			if(linkType == LinkType.SurvivalRun){
				GameState.Instance.IsLikedOnFacebook = true;
				// The reward is added to both the spendable and the lifetime coin totals before
				// saving.
				int reward = 500;
				GameState.Instance.Coins += reward;
				GameState.Instance.TotalCoins += reward;
				CoinText.Text = GameState.Instance.Coins.ToString("n0");
				GameState.Instance.WriteSaveDataToMemCard();
				removeItemFromStore();
				Application.OpenURL("http://www.facebook.com/ExampleRunnerGame");
			}
			else {
				GameState.Instance.LikedF84GamesOnFacebook = true;
				int reward = 500;
				GameState.Instance.Coins += reward;
				GameState.Instance.TotalCoins += reward;
				CoinText.Text = GameState.Instance.Coins.ToString("n0");
				GameState.Instance.WriteSaveDataToMemCard();
				removeItemFromStore();
				Application.OpenURL("http://www.facebook.com/ExampleStudio");
			}
		}
	}

	void removeItemFromStore(){
		for(int i = 0; i < storeList.Count; i ++){
			// Rows are matched by reference. FreeCoinsText is set only on instances that inserted
			// a like row, so only those can remove the title.
			if(storeList.GetItem(i) == facebookListObject){
				storeList.RemoveItem(i,true);
				if(GameState.Instance.IsLikedOnFacebook && GameState.Instance.LikedF84GamesOnFacebook){
					for(int j = 0; j < storeList.Count; j ++){
						if(storeList.GetItem(j) == FreeCoinsText){
							storeList.RemoveItem(j,true);
							return;
						}
					}
				}
				return;
			}
		}
	}
}
