/*
 * Runs one timed discount offer in a Unity store screen. It picks either a regular store item or
 * an in-app coin pack, randomizes the discount or bonus and the duration, places a header and an
 * item entry at the top of the matching scroll list, and counts down until the offer expires.
 * StartSale builds a new sale and saves its key, percent, currency, sold-out flag and start time
 * in GameState; ResumeSale rebuilds a sale from those saved values. Update refreshes the countdown
 * every frame and, on expiry, removes the entries and asks FlashSaleManager for a new sale. The
 * fields _IAPSale, saleItem or IAPSaleItem, percentOff and _usePremium feed every price and text
 * getter, so they must be set before the display methods run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlashSale : MonoBehaviour {

    // -------- public variables -------- //
    
    // references
    public FlashSaleManager flashSaleManager;
    
    // check vars
    public float chanceOfJustOutOfReach = 75;
    
    // FSSTART DATETIME
    private float saleLength = 6;
    /// <summary>
    /// Exact start of the current sale; expired measures from this value, not from the hour-rounded
    /// start used for _endTime.
    /// </summary>
    private DateTime _startTime;
    private DateTime _savedStartTime;
    private DateTime _endTime;
    
    // temp sale variables
    private float percentOff = 0;
    private StoreItem saleItem = null;
    /// <summary>
    /// Only one of saleItem and IAPSaleItem is meaningful at a time; _IAPSale says which one the
    /// getters read.
    /// </summary>
    private MoreCoinsItem IAPSaleItem = null;
    private bool _usePremium = false;
    private bool _IAPSale = false;
    /// <summary>
    /// Set by determineSaleItem and read by determinePercentOff, so the item must be chosen before
    /// the discount.
    /// </summary>
    private bool _shouldBeOutOfReach = false;
    private GameObject _icon;
    
    // popup variables
    public static float[] PercentDecreaseOptions = new float[5] { .1f, .15f, .25f, .5f, .75f };
    /// <summary>
    /// Bonus fractions for coin packs; determinePercentIncrease negates the chosen value, so
    /// percentOff becomes negative and raises the pack amount.
    /// </summary>
    public static float[] PercentIncreaseOptions = new float[1] { .5f };
    
    /// <summary>
    /// Sale lengths in hours; as initialized every entry is 6, so each sale lasts 6 hours.
    /// </summary>
    public static float[] StartingLength = new float[5] { 6,6,6,6,6 };

    public MoreCoinsPanel moreCoinsPanel = null;
    
    // store item
    public UIListItemContainer storeItemHeader;
    public UIListItemContainer storeItemObject;
    public GameObject storeItemIconPos;
    public GameObject storeItemBar;
    public GameObject storeItemPremiumBarL;
    public GameObject storeItemPremiumBarR;
    public GameObject storeItemCurrencyBarL;
    public GameObject storeItemCurrencyBarR;
    public GameObject storeItemSoldOut;
    public SpriteText storeItemHeaderText;
    public SpriteText DefaultDescription;
    public SpriteText IAPDescription;
    private SpriteText storeItemDescription;
    public SpriteText storeItemOldPrice;
    public SpriteText storeItemNewPrice;
    public SpriteText storeItemSaveAmount;
    public SpriteText storeItemIapPrice;
    
    public float storeSaleCharacterSize = .35f;
    public float iapStoreSaleCharacterSize = .65f;
    
    public Sprite crossoutSprite;
    public GameObject storeItemCounter;
    private GameObject _storeItemIcon;

    // ui
    private UIActionBtn actionBtn;
    
    // tracking variables
    private bool displayed = false;
    private bool _invalidTime = false;
    private bool _soldOut = false;
    private bool _started = false;

    /// <summary>
    /// Exposes the coin pack only while an IAP sale is actually shown in a list; otherwise returns
    /// null.
    /// </summary>
    public MoreCoinsItem ActiveMoreCoinsSaleItem {
        get {
            if (displayed && IAPSale) {
                return IAPSaleItem;
            }

            return null;
        }
    }

    #region Getters

    /// <summary>
    /// True once more than saleLength hours have passed since the exact start, e.g. a start at
    /// 14:37 with 6 hours expires after 20:37.
    /// </summary>
    public bool expired {
        get {
            TimeSpan test = _currentTime - _startTime;
            return test.TotalHours > saleLength;
        }
    }

    /// <summary>
    /// Formats the time until the hour-rounded end as H:MM:SS, e.g. 2h 5m 9s gives "2:05:09"; days
    /// are not shown, which fits the 6-hour length.
    /// </summary>
    public string timeLeft {
        get {
            TimeSpan timeLeft = _endTime - _currentTime;
            return timeLeft.Hours + ":" + addZeroes(timeLeft.Minutes) + ":" + addZeroes(timeLeft.Seconds);
        }
    }

    private string addZeroes(int _num) {
        if (_num < 10) {
            return "0" + _num;
        } else {
            return _num.ToString();
        }
    }

    /// <summary>
    /// Reads the start time persisted in GameState, falling back to the current time when none is
    /// stored; the setter writes it back as a string.
    /// </summary>
    public DateTime savedStartTime {
        get {
            if (GameState.Instance.FSStartTime == null) {
                Debug.Log("null");
                return DateTime.Now;
            } else
                return DateTime.Parse(GameState.Instance.FSStartTime);
        }
        set {
            _savedStartTime = value;
            GameState.Instance.FSStartTime = _savedStartTime.ToString();
            Debug.Log("set FSSTART TIME TO : " + GameState.Instance.FSStartTime);
        }
    }
    
    private DateTime _currentTime {
        get {
            return DateTime.Now;
        }
    }
    
    public bool invalidTime { // current time does not fall inside window of sale
        get {
            return _invalidTime;
        }
    }
    
    public bool soldOut {
        get {
            return _soldOut;
        }
        // Besides saving the flag, swaps visuals by depth: sold out moves the description, price
        // bar and crossout to z 1000 to take them out of view and brings the sold-out marker
        // forward, and the reverse when in stock.
        set {
            _soldOut = value;
            GameState.Instance.FSSoldOut = _soldOut;
            
            // storeItemDescription is only assigned by updateLocalizedText, so it can still be
            // null the first time StartSale sets this flag.
            if (storeItemDescription) {
                storeItemDescription.gameObject.transform.localPosition = new Vector3(storeItemDescription.gameObject.transform.localPosition.x, storeItemDescription.gameObject.transform.localPosition.y, _soldOut ? 1000 : -1);
            }
            
            storeItemBar.transform.localPosition = new Vector3(storeItemBar.transform.localPosition.x, storeItemBar.transform.localPosition.y, _soldOut ? 1000 : -1.5f);
            storeItemSoldOut.transform.localPosition = new Vector3(storeItemSoldOut.transform.localPosition.x, storeItemSoldOut.transform.localPosition.y, !_soldOut ? 1000 : -1.5f);
            crossoutSprite.gameObject.transform.localPosition = new Vector3(crossoutSprite.gameObject.transform.localPosition.x, crossoutSprite.gameObject.transform.localPosition.y, _soldOut ? 1000 : -2.1f);
        }
    }
    
    public bool started {
        get {
            return _started;
        }
    }
    #endregion
    // --------
    
    #region initialization and unity callbacks
    void Start() {
        // Taps on the item's action button are routed to OnInput.
        actionBtn = storeItemObject.GetComponentInChildren<UIActionBtn>();
        actionBtn.AddInputDelegate(OnInput);
    }
    
    void OnEnable() {
        // Redraws only when a sale item exists, since the text and bar getters dereference it.
        if (saleItem || IAPSaleItem) {
            updatePurchaseBars();
            updateUtilityText();
            updateLocalizedText();
        }
        
        if (_storeItemIcon) {
            _storeItemIcon.gameObject.GetComponent<MeshRenderer>().enabled = true;
        }
        
        // Paired with the removal in OnDisable so language changes reach this object only while it
        // is enabled.
        Localization.onLanguageChanged += updateLocalizedText;
    }
    
    void OnDisable() {
        Localization.onLanguageChanged -= updateLocalizedText;
    }
    
    void Update() {
        storeItemHeaderText.Text = Localization.instance.Get("FlashSale.Expires").Replace("%N", timeLeft);
        
        // removeFromScrollList clears displayed, so the new sale is requested once per expiry
        // rather than every frame.
        if (expired && displayed) {
            removeFromScrollList();
            
            flashSaleManager.RequestFlashSale();
        }
    }
    #endregion
    
    #region stuff with item
    
    /// <summary>
    /// Header goes to index 0 and the item to index 1, so the sale sits at the top of the IAP or
    /// store list.
    /// </summary>
    private void addToScrollList() {
        if (_IAPSale) {
            flashSaleManager.IAPScrollList.InsertItem(storeItemHeader, 0);
            flashSaleManager.IAPScrollList.InsertItem(storeItemObject, 1);
        } else {
            flashSaleManager.StoreScrollList.InsertItem(storeItemHeader, 0);
            flashSaleManager.StoreScrollList.InsertItem(storeItemObject, 1);
        }
        displayed = true;
    }
    
    /// <summary>
    /// Picks the list from the current _IAPSale, so the flag must still match the list used when
    /// the entries were added.
    /// </summary>
    private void removeFromScrollList() {
        if (_IAPSale) {
            flashSaleManager.IAPScrollList.RemoveItem(storeItemHeader, false);
            flashSaleManager.IAPScrollList.RemoveItem(storeItemObject, false);
        } else {
            flashSaleManager.StoreScrollList.RemoveItem(storeItemHeader, false);
            flashSaleManager.StoreScrollList.RemoveItem(storeItemObject, false);
        }
        displayed = false;
    }
    #endregion
    
    #region start function called when sale maximum sale time has passed or when 1st sale
    /// <summary>
    /// Order matters: the item is chosen first (for store sales this also sets _usePremium and
    /// _shouldBeOutOfReach), then the percent, the length, the start time from the manager and the
    /// end time derived from them.
    /// </summary>
    public void StartSale(UIScrollList StoreScrollList, bool IAPSale = false) {
        _IAPSale = IAPSale;
        
        if (IAPSale) {
            IAPSaleItem = determineIAPSaleItem(StoreScrollList);
            
            if (IAPSaleItem) {
                percentOff = determinePercentIncrease();
                saleLength = determineLengthOfSale();
                _startTime = FlashSaleManager.getCurrentSaleStartTime();
                // Persists the start so ResumeSale can restore the same countdown later.
                savedStartTime = _startTime;
                
                _endTime = determineEndTime();

                if (moreCoinsPanel) {
                    moreCoinsPanel.updateSaleInfo(IAPSaleItem.ProductID, saleItemCost);
                }

                Debug.Log("Selected IAP of : " + IAPSaleItem.ProductID);
            }
        } else {
            saleItem = determineSaleItem(StoreScrollList);
        
            if (saleItem) {
                percentOff = determinePercentOff();
                saleLength = determineLengthOfSale();
                _startTime = FlashSaleManager.getCurrentSaleStartTime();
                savedStartTime = _startTime;
                
                _endTime = determineEndTime();
            }
        }
        
        // Goes through the setter, so the saved sold-out flag and the visuals are reset as well.
        soldOut = false;
        _invalidTime = false;

        cloneIcon();
        updateStoreItemDisplay();
        
        // temporary player pref save setting
        GameState.Instance.FSPopupDisplayed = false;
        GameState.Instance.FSReferenceString = reference;
        GameState.Instance.FSPercentage = percentOff;
        GameState.Instance.FSPremiumCurrency = usesPremium;
        GameState.Instance.FSSoldOut = soldOut;
        GameState.Instance.FSIAP = IAPSale;
        _started = true;
        
        Debug.Log("Determined discount of : " + percentOff * 100 + "%");
        Debug.Log("Determined sale length of : " + (int)saleLength +" hours");
    }
    
    /// <summary>
    /// Returns false when the saved item cannot be found, when the saved start lies in the future,
    /// or when the sale has already expired; the display is rebuilt only in the remaining case.
    /// </summary>
    public bool ResumeSale(bool iapSale, string lookupString, float percent, bool premium, bool inStock, int timeSlot) {
        if (!FindAndAssignItem(lookupString, iapSale))
            return false;

        percentOff = percent;
        _usePremium = premium;
        saleLength = determineLengthOfSale();
        // Reading and writing back the start normalizes the stored string; when nothing was
        // stored, this records the current time as the start.
        _startTime = savedStartTime;
        savedStartTime = _startTime;
        _endTime = determineEndTime();
        _IAPSale = iapSale;
        
        if(!currentTimeIsValidForStartTime())
            return false;
        
        if (!expired) {
            cloneIcon();
            updateStoreItemDisplay();
            soldOut = !inStock;
            if (_IAPSale && moreCoinsPanel) {
                moreCoinsPanel.updateSaleInfo(IAPSaleItem.ProductID, saleItemCost);
            }
            _started = true;
        }
        
        return !expired;
    }
    
    /// <summary>
    /// Marks the time invalid when the saved start is later than now; invalidTime exposes this
    /// result to other code.
    /// </summary>
    private bool currentTimeIsValidForStartTime() {
        if (DateTime.Compare(DateTime.Now, _startTime) < 0) {
            _invalidTime = true;
        } else {
            _invalidTime = false;
        }
        
        return !_invalidTime;
    }
    
    /// <summary>
    /// Store items match on SaveKey text and coin packs on ProductID, the same values reference
    /// saves; the first match wins.
    /// </summary>
    private bool FindAndAssignItem(string lookupString, bool iapSale) {
        Debug.Log("lookup: " + lookupString);
        if (!iapSale) {
            int length = flashSaleManager.StoreScrollList.sceneItems.Length;
        
            for (int i = 0; i < length; i++) {
                StoreItem StoreItem = flashSaleManager.StoreScrollList.sceneItems[i].GetComponent<StoreItem>();

                if (StoreItem && StoreItem.SaveKey.ToString() == lookupString) {
                    saleItem = StoreItem;

                    return true;
                }
            }
        }
        else {
            int length = flashSaleManager.IAPScrollList.sceneItems.Length;
        
            for (int i = 0; i < length; i++) {
                MoreCoinsItem moreCoinsItem = flashSaleManager.IAPScrollList.sceneItems[i].GetComponent<MoreCoinsItem>();

                if (moreCoinsItem && moreCoinsItem.ProductID == lookupString) {
                    IAPSaleItem = moreCoinsItem;

                    return true;
                }
            }
        }
        Debug.Log("couldn't find item");
        return false;
    }
    
    /// <summary>
    /// Inserts the entries, then refreshes bars, counter and texts; each sale kind hides the other
    /// kind's description panel by moving it to z 1000.
    /// </summary>
    private void updateStoreItemDisplay() {
        addToScrollList();
        
        // update purchase bars
        updatePurchaseBars();
        
        // update text display (including localization text call)
        updateUtilityText();
        
        if (_IAPSale) {
            updateLocalizedText();
            DefaultDescription.gameObject.transform.localPosition = new Vector3(DefaultDescription.gameObject.transform.localPosition.x, DefaultDescription.gameObject.transform.localPosition.y, 1000);
        } else {
            updateLocalizedText();
            IAPDescription.gameObject.transform.localPosition = new Vector3(IAPDescription.gameObject.transform.localPosition.x, IAPDescription.gameObject.transform.localPosition.y, 1000);
        }
        
        storeItemOldPrice.Text = saleItemOldCost.ToString("n0");
        if (crossoutSprite != null) {
            // Stretches the crossout line to the rendered width of the old price text.
            crossoutSprite.SetSize(storeItemOldPrice.TotalWidth, .05f); // magic number of height is magic
        }
            
        // Replaces any previous icon with the current clone, placed one unit in front of the
        // anchor on z and parented to it.
        if(_storeItemIcon){
            Destroy(_storeItemIcon);
        }
        _storeItemIcon = saleItemIcon;
        _storeItemIcon.transform.position = new Vector3(storeItemIconPos.transform.position.x, storeItemIconPos.transform.position.y, storeItemIconPos.transform.position.z - 1);
        _storeItemIcon.transform.parent = storeItemIconPos.transform;
        // The icon renders only if this object is active; OnEnable turns it back on later.
        _storeItemIcon.gameObject.GetComponent<MeshRenderer>().enabled = this.gameObject.active;
    }
    
    private void updateLocalizedText() {
        // Skipped after expiry because the sale is about to be removed and replaced.
        if (expired) {
            return;
        }

        if (_IAPSale) {
            // percentOff is negative for coin packs, so Abs turns e.g. -50 into the "50" shown as
            // a bonus.
            storeItemSaveAmount.Text = Localization.instance.Get("FlashSale.More").Replace("%N", Mathf.Abs(percentChanged).ToString());
            storeItemNewPrice.Text = Localization.instance.Get("MoreCoinsPanel.BuyNow");
            storeItemIapPrice.Text = IAPSaleItem.priceDisplay.Text;
            storeItemDescription = IAPDescription;
            storeItemDescription.SetCharacterSize(iapStoreSaleCharacterSize);
            // Shows the boosted amount, followed by the localized premium currency name when the
            // pack is not in coins.
            storeItemDescription.Text = saleItemCost.ToString("n0") + (IAPSaleItem.currencyType == MoreCoinsItem.CurrencyType.Coins ? " " : " " + Localization.instance.Get("Generic.Grubs"));
            
        } else {
            storeItemIapPrice.Text = string.Empty;
            storeItemSaveAmount.Text = Localization.instance.Get("FlashSale.Save").Replace("%N", percentChanged.ToString());
            storeItemNewPrice.Text = saleItemCost.ToString("n0");
            storeItemDescription = DefaultDescription;
            storeItemDescription.SetCharacterSize(storeSaleCharacterSize);
            storeItemDescription.Text = saleItemDescription;
        }
        // Lets child components react to the new text; DontRequireReceiver avoids errors when no
        // child handles OnLocalized.
        this.gameObject.BroadcastMessage("OnLocalized", SendMessageOptions.DontRequireReceiver);
    }
    
    /// <summary>
    /// Shows the premium bars at z .5 for grub prices and the coin bars otherwise, moving the
    /// unused pair to z 1000.
    /// </summary>
    private void updatePurchaseBars() {
        storeItemPremiumBarL.transform.localPosition = new Vector3(storeItemPremiumBarL.transform.localPosition.x, storeItemPremiumBarL.transform.localPosition.y, _usePremium ? .5f : 1000);
        storeItemPremiumBarR.transform.localPosition = new Vector3(storeItemPremiumBarR.transform.localPosition.x, storeItemPremiumBarR.transform.localPosition.y, _usePremium ? .5f : 1000);
        
        storeItemCurrencyBarL.transform.localPosition = new Vector3(storeItemCurrencyBarL.transform.localPosition.x, storeItemCurrencyBarL.transform.localPosition.y, !_usePremium ? .5f : 1000);
        storeItemCurrencyBarR.transform.localPosition = new Vector3(storeItemCurrencyBarR.transform.localPosition.x, storeItemCurrencyBarR.transform.localPosition.y, !_usePremium ? .5f : 1000);
    }
    
    private void updateUtilityText() {
        // The owned-count badge appears only for utility store items, reading the count stored
        // under the item's SaveKey.
        if (!_IAPSale && saleItemIsUtility && saleItem) {
            SpriteText utilityCountText = storeItemCounter.GetComponentInChildren<SpriteText>();
            if(utilityCountText){
                utilityCountText.Text = GameState.Instance.GetInt(saleItem.SaveKey).ToString();
            }
            storeItemCounter.transform.localPosition = new Vector3(storeItemCounter.transform.localPosition.x, storeItemCounter.transform.localPosition.y, -.5f);
        } else {
            storeItemCounter.transform.localPosition = new Vector3(storeItemCounter.transform.localPosition.x, storeItemCounter.transform.localPosition.y, 1000);
        }
    }
    
    /// <summary>
    /// Destroys the previous clone before instantiating a copy of the chosen item's icon, so only
    /// one clone exists at a time.
    /// </summary>
    private void cloneIcon() {
        if (_icon != null) {
            GameObject.Destroy(_icon);
        }
        
        if (!_IAPSale) {
            _icon = GameObject.Instantiate(saleItem.Icon) as GameObject;
        }
        else {
            _icon = GameObject.Instantiate(IAPSaleItem.Icon) as GameObject;
        }
        _icon.name = "CLONE ICON";
    }
    #endregion
    
    #region determine sale item
    /// <summary>
    /// Gathers allowed coin packs from the given list and picks one at random.
    /// </summary>
    public MoreCoinsItem determineIAPSaleItem(UIScrollList StoreScrollList) {
        GameObject[] sceneItems = StoreScrollList.sceneItems;
        int length = sceneItems.Length;
        
        List<MoreCoinsItem> validCoinsObjects = new List<MoreCoinsItem>();
        for (int i = 0; i < length; i++) {
            MoreCoinsItem MoreCoinsItem = sceneItems[i].GetComponent<MoreCoinsItem>();

            if (MoreCoinsItem && itemIsAllowed(MoreCoinsItem)) {
                validCoinsObjects.Add(MoreCoinsItem);
            }
        }
        return getRandItem(validCoinsObjects);
        
    }
    
    /// <summary>
    /// Keeps allowed items the player cannot yet afford even after the smallest discount, tracked
    /// separately for coins and grubs, then picks the currency and a random item.
    /// </summary>
    public StoreItem determineSaleItem(UIScrollList StoreScrollList) {

        int coins = GameState.Instance.CurrentCoins;
        int premiumCurrency = GameState.Instance.GrubCount;
        
        List<StoreItem> validStoreObjectsCoins = new List<StoreItem>();
        List<StoreItem> validStoreObjectsPremium = new List<StoreItem>();
        
        int coinItemsWithZeroGrubCost = 0;
        
        List<StoreItem> allValidStoreObjects = new List<StoreItem>();
        
        GameObject[] sceneItems = StoreScrollList.sceneItems;
        for (int i = 0, length = sceneItems.Length; i < length; i++) {
            StoreItem StoreItem = sceneItems[i].GetComponent<StoreItem>();

            if (StoreItem && itemIsAllowed(StoreItem)) {
                allValidStoreObjects.Add(StoreItem);
                
                // Example: cost 1000 and 850 coins gives 1000 - 100 = 900 > 850, so the item
                // counts as out of reach in coins.
                if (StoreItem.Cost - StoreItem.Cost * PercentDecreaseOptions[0] > coins) {
                    validStoreObjectsCoins.Add(StoreItem);
                    if (StoreItem.GrubCost == 0) {
                        coinItemsWithZeroGrubCost += 1;
                    }
                }
                
                if (StoreItem.GrubCost - 1 > premiumCurrency) {
                    validStoreObjectsPremium.Add(StoreItem);
                }
            }
        }
        
        // Coin candidates that also cost zero grubs are discounted before comparing with grub
        // candidates; e.g. 8 coin items, 2 of them grub-free, and 4 grub items give 6/4 = 1.5, so
        // coins are used. With zero grub items the float division yields infinity (coins) or 0/0
        // NaN (grubs, since NaN >= 1 is false).
        float percentAvailableCoins = ((float)validStoreObjectsCoins.Count - coinItemsWithZeroGrubCost) / ((float)validStoreObjectsPremium.Count);
        if (percentAvailableCoins >= 1) {
            _usePremium = false;
        } else {
            _usePremium = true;
        }

        // Random.value lies in 0..1, so a threshold of 75 gives about a 75% chance of aiming for a
        // price just out of reach.
        float selectEitherWay = UnityEngine.Random.value * 100;
        _shouldBeOutOfReach = selectEitherWay <= chanceOfJustOutOfReach;
        
        // determine what currency to use
        List<StoreItem> validStoreObjects;
        // A currency-specific pool is used only when it holds more than 5 items; otherwise every
        // allowed item is eligible.
        if (_usePremium && validStoreObjectsPremium.Count > 5) {
            validStoreObjects = validStoreObjectsPremium;
        } else if (!_usePremium && validStoreObjectsCoins.Count > 5) {
            validStoreObjects = validStoreObjectsCoins;
        } else {
            validStoreObjects = allValidStoreObjects;
        }
        
        StoreItem selectedStoreItem = getRandItem(validStoreObjects);
        Debug.Log("Selected: " + selectedStoreItem.ItemName);
        
        return selectedStoreItem;
    }

    private float determinePercentIncrease() {
        return -getRandItem(PercentIncreaseOptions);
    }

    /// <summary>
    /// When aiming out of reach, keeps only discounts that still leave the price above the balance;
    /// e.g. cost 1000 with 700 coins keeps 10%, 15% and 25% (900, 850, 750) and drops 50% and 75%.
    /// If none qualify, any option may be used.
    /// </summary>
    private float determinePercentOff() {
        if (_shouldBeOutOfReach) {
            List<float> percentLeftOut = new List<float>();
            
            int _length = PercentDecreaseOptions.Length;
            
            for (int i = 0; i < _length; i++) {
                if (!_usePremium) { // coins
                    if (saleItem.Cost - (PercentDecreaseOptions[i] * saleItem.Cost) > GameState.Instance.CurrentCoins) {
                        percentLeftOut.Add(PercentDecreaseOptions[i]);
                    }
                }
                else { // premium
                // Grub prices are floored before comparing with the grub balance.
                if (Mathf.Floor(saleItem.GrubCost - (PercentDecreaseOptions[i] * saleItem.GrubCost)) > GameState.Instance.GrubCount) {
                        percentLeftOut.Add(PercentDecreaseOptions[i]);
                    }
                }
            }
            
            return percentLeftOut.Count > 0 ? getRandItem(percentLeftOut) : getRandItem(PercentDecreaseOptions);
            
        } else
            return getRandItem(PercentDecreaseOptions); // returns one of our options
    }
    
    private float determineLengthOfSale() {
        return getRandItem(StartingLength);
    }
    
    /// <summary>
    /// Rounds the start down to the whole hour before adding the length, e.g. a start at 14:37 with
    /// 6 hours ends at 20:00.
    /// </summary>
    private DateTime determineEndTime() {
        return new DateTime(_startTime.Year, _startTime.Month, _startTime.Day, _startTime.Hour, 0, 0).AddHours((int)saleLength);
    }
    
    /// <summary>
    /// Power-ups and unknown types are never offered, utilities always are, and characters and gear
    /// only while their SaveKey flag is still false.
    /// </summary>
    private bool itemIsAllowed(StoreItem _item) {
        switch (_item.Type) {
            case StoreItem.ItemType.PowerUp:
                return false;
            case StoreItem.ItemType.Utility:
                return true;
            case StoreItem.ItemType.Character:
                return !GameState.Instance.GetBool(_item.SaveKey);
            case StoreItem.ItemType.Gear:
                return !GameState.Instance.GetBool(_item.SaveKey);
            default:
                return false;
        }
    }

    /// <summary>
    /// Excludes the first two entries of MoreCoinsItem.ProductIDs and the Cloner0, Cloner1 and Rib
    /// purchase types; every other pack is eligible.
    /// </summary>
    private bool itemIsAllowed(MoreCoinsItem _item) {
        if (
            _item.ProductID == MoreCoinsItem.ProductIDs[0] ||
            _item.ProductID == MoreCoinsItem.ProductIDs[1] ||
            _item.Type == MoreCoinsItem.PurchaseType.Cloner0 ||
            _item.Type == MoreCoinsItem.PurchaseType.Cloner1 ||
            _item.Type == MoreCoinsItem.PurchaseType.Rib
        )
        {
            return false;
        }
        else
        {
            return true;
        }
    }
    #endregion

    #region Sale Item Purchase
    public void OnInput(ref POINTER_INFO ptr) {
        if (soldOut) {
            return;
        }
        
        // Only taps buy; other pointer events are ignored.
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            purchaseSale();
        }
    }
    
    public void purchaseSale() {
        if (soldOut) {
            return;
        }

        // The first buyItem argument is true for a coin purchase and false for grubs, matching the
        // price shown. Coin packs go through moreCoinsPanel, and this path does not mark them sold
        // out.
        if (!_IAPSale) {
            if (saleItem.buyItem(!_usePremium, saleItemCost)) {
                saleItemPurchased();
            } else {
            }
        } else if (moreCoinsPanel) {
            moreCoinsPanel.requestToBuyItem(IAPSaleItem.ProductID);
        }
    }
    
    private void saleItemPurchased() {
        updateUtilityText();
        
        // Utilities can be bought again and only refresh their count; any other item sells out
        // after one purchase.
        if (!saleItemIsUtility) {
            soldOut = true;
        }
    }
    #endregion

    #region Random functions
    
    /// <summary>
    /// Truncates value times Random.value, giving 0 up to value, where value itself comes only when
    /// Random.value is exactly 1.
    /// </summary>
    private int randIntFromMaxValue(int value) {
        return (int)(value * UnityEngine.Random.value);
    }
    
    /// <summary>
    /// The integer Random.Range excludes its upper bound, so each index is equally likely; the
    /// collection must not be empty.
    /// </summary>
    private T getRandItem<T>(List<T> list) {
        return list[UnityEngine.Random.Range(0, list.Count)];
    }
    private T getRandItem<T>(T[] array) {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }
    
    public string saleItemName {
        get {
            if (_IAPSale) {
                return "name";
            } else {
                return saleItem.ItemName;
            }
        }
    }
    
    public string saleItemDescription {
        get {
            if (_IAPSale) {
                // Fills %N with the base pack amount and its lowercased currency word, and %M with
                // the bonus; e.g. Amount 1000 at -50% gives "1,000 coins" and "500".
                return Localization.instance.Get("FlashSale.Popup.IAP").Replace("%N", saleItemOldCost.ToString("n0") + (IAPSaleItem.currencyType == MoreCoinsItem.CurrencyType.Coins ? " " + Localization.instance.Get("Generic.Coins").ToLowerInvariant() : " " + Localization.instance.Get("Generic.Grubs").ToLowerInvariant())).Replace("%M", (saleItemCost - saleItemOldCost).ToString("n0"));
            } else {
                return saleItem.DescriptionText.Text;
            }
        }
    }
    
    public int saleItemOldCost {
        get {
            if (!_IAPSale) {
                // The price before the sale, in grubs or coins depending on the currency chosen
                // for this sale.
                return _usePremium ? saleItem.GrubCost : saleItem.Cost;
            } else {
                return IAPSaleItem.Amount;
            }
        }
    }
    public int saleItemCost {
        get {
            if (!_IAPSale) {
                // Rounds up after the discount, e.g. 333 at 25% gives 249.75, rounded up to 250.
                return Mathf.CeilToInt(saleItemOldCost - saleItemOldCost * percentOff);
            } else {
                // With a negative percentOff this adds a bonus: 1000 - ceil(-500) = 1500.
                return IAPSaleItem.Amount - Mathf.CeilToInt(IAPSaleItem.Amount * percentOff);
            }
        }
    }
    
    public float percentChanged {
        get {
            return percentOff * 100;
        }
    }

    public bool IAPSale {
        get {
            return _IAPSale;
        }
    }
    
    public GameObject saleItemIcon {
        get {
            return _icon;
        }
    }
    
    public bool saleItemIsUtility {
        get {
            if(!_IAPSale) {
                return saleItem.Type == StoreItem.ItemType.Utility;
            }
            return false;
        }
    }
    
    public string currency {
        get {
            if (_usePremium) {
                return Localization.instance.Get("Generic.Grubs").ToLowerInvariant();
            } else {
                return Localization.instance.Get("Generic.Coins").ToLowerInvariant();
            }
        }
    }
    
    public bool usesPremium {
        get {
            return _usePremium;
        }
    }
    
    /// <summary>
    /// The key saved as FSReferenceString; FindAndAssignItem compares against the same SaveKey text
    /// or ProductID.
    /// </summary>
    public string reference {
        get {
            if (!_IAPSale) {
                return saleItem.SaveKey.ToString();
            } else {
                return IAPSaleItem.ProductID;
            }
        }
    }
    #endregion
}
