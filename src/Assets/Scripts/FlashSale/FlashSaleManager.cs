/*
 * Decides when a flash sale is offered and shows or hides its popup. On menu entry, CheckSale uses
 * a sale already running, resumes one from values saved on GameState, or asks RequestFlashSale to
 * start one if the clock is inside a daily window. In each of these cases, if the popup has not
 * been shown for the sale, displayFlashSalePopup is queued through PopupQueue. Starting a run
 * hides the popup and blocks Update until the run ends. GameState.FSPopupDisplayed is shared
 * state: displayFlashSalePopup sets it and startFlashSale clears it, so each sale's popup is shown
 * once.
 */
using UnityEngine;
using System;

public class FlashSaleManager : MonoBehaviour {
    
    // popup reference
    public FlashSale currentSale;
    public FlashSalePopup flashSalePopup;
    /// <summary>
    /// Captured in Awake so each display can restore y and z after hideFlashSalePopup parks the
    /// popup at (1000,1000,1000); x is always reset to 0.
    /// </summary>
    private Vector3 _flashSalePopupInitialPos;
    
    // scroll list reference to item list
    public UIScrollList StoreScrollList;
    public UIScrollList IAPScrollList;
    
    // state vars
    private bool _isDisplayed = false;
    public bool isDisplayed {
        get {
            return _isDisplayed;
        }
    }
    private bool _allowUpdate = true;
    
    // STARTER STUFF
    public static DateTime[] DailySaleStartTimes = new DateTime[2] {
        new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 10, 0, 0),
        new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 16, 0, 0)};
    
    /// <summary>
    /// Percent chance, compared against Random.value * 100 in startFlashSale; with 25, a roll of
    /// 24.9 picks an IAP sale and 25.0 a store sale.
    /// </summary>
    public float chanceOfIAPSale = 25f;
    
    // EVENTS
    void OnEnable() {
        // Each subscription is undone in OnDisable, so a disabled manager neither reacts to runs
        // nor checks for sales on menu entry.
        GameState.StartNewGame += onRunStart;
        GameState.GameOver += onRunEnd;
        GameState.OnMenuEntered += CheckSale;
        Localization.onLanguageChanged += updateFlashSalePopupText;
    }
    
    void OnDisable() {
        GameState.StartNewGame -= onRunStart;
        GameState.GameOver -= onRunEnd;
        GameState.OnMenuEntered -= CheckSale;
        Localization.onLanguageChanged -= updateFlashSalePopupText;
    }
    
    void onRunStart() {
        // hide
        _allowUpdate = false;
        if (_isDisplayed) {
            hideFlashSalePopup();
        }
    }
    
    void onRunEnd() {
        // reallow
        _allowUpdate = true;
    }
    
    
    void LoadCurrentSaleData() {}
    
    
    // ------ not requesting on start since we want the player to get through tutorial
    void Awake() {
        // The position is read here, before any hide can move the popup, so flashSalePopup must be
        // assigned by then.
        _flashSalePopupInitialPos = flashSalePopup.transform.position;
    }
    
    void Start() {}
    
    void CheckSale() {
        // A running sale needs no resume or request; only its popup is queued, if not yet shown.
        if (currentSale.started && !currentSale.expired) { // just scroll through
            if (!GameState.Instance.FSPopupDisplayed) {
                PopupQueue.addToQueue(this, "displayFlashSalePopup");
            }
            
            return;
        }
        
        // When resuming from the saved fields fails, a new sale is requested, which succeeds only
        // inside a daily window.
        bool resumedSale = currentSale.ResumeSale(GameState.Instance.FSIAP, GameState.Instance.FSReferenceString, GameState.Instance.FSPercentage, GameState.Instance.FSPremiumCurrency, !GameState.Instance.FSSoldOut, GameState.Instance.FSTimeSlot);
        if (!resumedSale) {
            bool successRequest = RequestFlashSale();
            if (successRequest && !GameState.Instance.FSPopupDisplayed && currentSale) { // we have a new sale, display popup
                PopupQueue.addToQueue(this, "displayFlashSalePopup");
            }
        } else {
            if (!GameState.Instance.FSPopupDisplayed && currentSale) { // display popup
                PopupQueue.addToQueue(this, "displayFlashSalePopup");
            }
        }
    }
    
    void Update() {
        if (!_allowUpdate) {
            return;
        }
        // other update stuff
        if (!_isDisplayed) {
            return;
        }
        
        // Escape closes the popup only while it is shown and no run is in progress.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            hideFlashSalePopup();
        }
    }
    // ------
    
    public bool RequestFlashSale() {
        // Returning false leaves the current sale untouched, including when it is expired but the
        // clock is outside every window.
        if (currentSale.expired || currentSale.invalidTime) {
            if (currentTimeHasSale()) {
                startFlashSale();
                return true;
            }
        }
        
        return false;
    }

    private void startFlashSale() {
        // Cleared so the new sale's popup can be shown even if the previous sale's was.
        GameState.Instance.FSPopupDisplayed = false; // override since we are creating a new sale

        float chance = UnityEngine.Random.value * 100;
        // With NOOK set, a store sale is started whatever the roll.
        if (chance < chanceOfIAPSale && !GameState.NOOK) {
            currentSale.StartSale(IAPScrollList, true);
        } else {
            currentSale.StartSale(StoreScrollList);
        }
    }
    
    // debuggish stuff ------
    public static bool currentTimeHasSale() {
        for (int i = 0; i < DailySaleStartTimes.Length; i++) {
            DateTime _time = DateTime.Now;
            // Re-dates each start to today, keeping its hour, since the static array holds the
            // date from when the class was initialised.
            DailySaleStartTimes[i] = new DateTime(_time.Year, _time.Month, _time.Day, DailySaleStartTimes[i].Hour, 0, 0);
            
            // The window is [start, start + StartingLength[0] hours); with start 16:00 and a
            // length of 2, 17:59 matches and 18:00 does not.
            if (DateTime.Compare(DateTime.Now, DailySaleStartTimes[i]) >= 0 && DateTime.Compare(DateTime.Now, DailySaleStartTimes[i].AddHours(FlashSale.StartingLength[0])) < 0) {
                Debug.Log("Found sale time: " + i);
                return true;
            }
        }
        
        return false;
    }
    
    public static DateTime getCurrentSaleStartTime() {
        // Uses the dates last stored by currentTimeHasSale; on a match the slot index is saved to
        // GameState.FSTimeSlot.
        for (int i = 0; i < DailySaleStartTimes.Length; i++) {
            if (DateTime.Compare(DateTime.Now, DailySaleStartTimes[i]) >= 0 && DateTime.Compare(DateTime.Now, DailySaleStartTimes[i].AddHours(FlashSale.StartingLength[0])) < 0) {
                GameState.Instance.FSTimeSlot = i;
                return DailySaleStartTimes[i];
            }
        }
        
        Debug.Log("WHY ARE WE HERE?");
        // Outside every window the current time is returned and FSTimeSlot keeps its old value.
        return DateTime.Now;
    }
    

    public bool displayFlashSalePopup() {
        // Each refusal still fires PopupQueue.FireEventPopupRemoved, the same call made when a
        // shown popup is hidden.
        if (!GameState.Instance.hasPlayed) {
            PopupQueue.FireEventPopupRemoved();
            return false;
        }

        if (GameState.Instance.FSPopupDisplayed || !currentSale) { // if we've already displayed the popup for this sale
            PopupQueue.FireEventPopupRemoved();
            return false;
        }

        flashSalePopup.gameObject.SetActiveRecursively(true);
        
        flashSalePopup.transform.position = new Vector3(0, _flashSalePopupInitialPos.y, _flashSalePopupInitialPos.z);
        updateFlashSalePopupText();

        flashSalePopup.icon = GameObject.Instantiate(currentSale.saleItemIcon) as GameObject;
        
        // Once set, CheckSale stops queuing this popup until startFlashSale clears the flag.
        GameState.Instance.FSPopupDisplayed = true;
        _isDisplayed = true;

        return true;
    }
    
    private void updateFlashSalePopupText() {
        // Also runs on language change, so it must tolerate a missing sale or one not yet started.
        if (!currentSale || !currentSale.started) {
            return;
        }
        
        if (currentSale.IAPSale) {
            flashSalePopup.bodyText.Text = currentSale.saleItemDescription;
        } else {
            // %N takes the item name and %M the cost with group separators plus currency; in an
            // English culture a cost of 12500 gives "12,500" followed by the currency.
            flashSalePopup.bodyText.Text = Localization.instance.Get("FlashSale.Popup.Item").Replace("%N", currentSale.saleItemName).Replace("%M", (currentSale.saleItemCost).ToString("n0") + " " + currentSale.currency);
        }
    }
    
    void hideFlashSalePopup() {
        flashSalePopup.gameObject.SetActiveRecursively(false);
        // Besides deactivating, the popup is moved off-screen; displayFlashSalePopup restores its
        // position.
        flashSalePopup.transform.position = new Vector3(1000, 1000, 1000);
        _isDisplayed = false;
        PopupQueue.FireEventPopupRemoved();
    }
    
    void onYesPressed() {
        if (currentSale.IAPSale) {
            UIPanelManager.instance.BringIn("MoreCoinsPanel");
        } else {
            UIPanelManager.instance.BringIn("StorePanel");
        }
        
        hideFlashSalePopup();    
    }
    
    void onFacebookYesPressed() {
        // Hiding first fires the popup-removed event before the Facebook store opens on the sale
        // item's category.
        hideFlashSalePopup();
        FacebookManager.Instance.BringInStore();
        FacebookStorePanel.Instance.SetCategory(FacebookManager.Instance.flashSaleItem.storeCategory);
    }
}
