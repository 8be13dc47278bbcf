/*
 * Decides whether locked coloring pages and mandala actions are free, ad-gated or paid, based on
 * the active store mode (ads only, one-time premium purchase or subscription), and stores the mode
 * and purchase flag in PlayerPrefs. Awake restores both values. DecideActiveStoreMode picks a mode
 * once, on first run, and switches popup content to match, while SetPricesInGui fills the price
 * labels. The Try methods either run an action at once or open a popup. That popup's
 * rewarded-video, buy or subscribe handler marks the action as pending in one of three busyWith
 * flags. When the video completes or setPremiumBought reports a purchase, that flag selects the
 * action to resume, and setBusyWithNothing then clears all three flags.
 */
using UnityEngine;
using Util.Logging;
using UnityEngine.UI;

public class ColoringPageStore : Singleton<ColoringPageStore> {
    private bool isPremiumEnabled;
    private bool isPremiumBought;
    private StoreMode activeStoreMode;
    /// <summary>
    /// The three busyWith flags record which action a rewarded video or purchase should resume. The
    /// buy and subscribe handlers clear all three before setting one, and both completion handlers
    /// clear them after resuming.
    /// </summary>
    private bool busyWithOpeningColoringPage = false;
    private bool busyWithCreateColoringPageFromMandala = false;
    private bool busyWithSavingCreatedMandala = false;
    /// <summary>
    /// The thumbnail whose locked page was requested in TryLoadingColoringPage, kept so it can be
    /// loaded after a video or purchase. setBusyWithNothing does not reset it, so it always refers
    /// to the last locked thumb that was tapped.
    /// </summary>
    private ColoringPageThumbnail activeThumb;


    /// <summary>
    /// Alternative content blocks inside the same popups. setGuiForStoreMode activates the block
    /// that suits the store mode and hides the others.
    /// </summary>
    [SerializeField]
    GameObject popupCreateColoringFromMandalaPremiumContent;

    [SerializeField]
    GameObject popupCreateColoringFromMandalaFreeContent;

    [SerializeField]
    GameObject popupCreateColoringFromMandalaSubscribeContent;

    [SerializeField]
    GameObject popupSaveColoringFromMandalaPremiumContent;

    [SerializeField]
    GameObject popupSaveColoringFromMandalaFreeContent;

    [SerializeField]
    GameObject popupSaveColoringFromMandalaSubscriptionContent;

    [SerializeField]
    GameObject popupPromoPopupNoAdsContent;

    [SerializeField]
    GameObject popupPromoPopupSubscribeContent;

    [SerializeField]
    GameObject popupPremiumPopupNoAdsContent;

    [SerializeField]
    GameObject popupPremiumPopupSubscribeContent;

    [SerializeField]
    GameObject popupOpenColoringPagePremiumContent;

    [SerializeField]
    GameObject popupOpenColoringPageSubscribeContent;

    /// <summary>
    /// Price labels that SetPricesInGui fills only in subscription mode.
    /// </summary>
    [SerializeField]
    Text priceMonthlyOnOpenColoringPage;

    [SerializeField]
    Text priceYearlyOnOpenColoringPage;

    [SerializeField]
    Text priceMonthlyOnCreateFromMandala;

    [SerializeField]
    Text priceYearlyOnCreateFromMandala;

    [SerializeField]
    Text priceMonthlyOnSaveMandala;

    [SerializeField]
    Text priceYearlyOnSaveFromMandala;

    [SerializeField]
    Text priceMonthlyOnPremiumPopup;

    [SerializeField]
    Text priceYearlyOnPremiumPopup;

    [SerializeField]
    Text priceMonthlyOnPromoPopup;

    [SerializeField]
    Text priceYearlyOnPromoPopup;


    public bool IsPremiumEnabled {
        get {
            return this.isPremiumEnabled;
        }
    }


    /// <summary>
    /// Only the presence of the key is persisted: true writes it and false deletes it, and Awake
    /// tests HasKey rather than the stored value.
    /// </summary>
    public bool IsPremiumBought {
        get {
            return this.isPremiumBought;
        }
        set {

            this.isPremiumBought = value;
            if (value) {
                PlayerPrefs.SetInt("isPremiumBought", 1);
            } else {
                PlayerPrefs.DeleteKey("isPremiumBought");
            }


        }
    }


    /// <summary>
    /// Stored as the enum member's name so that Awake can parse it back with Enum.Parse. Renaming a
    /// StoreMode member would make an already stored name fail to parse, and Enum.Parse throws in
    /// that case.
    /// </summary>
    public StoreMode ActiveStoreMode {
        get {
            return this.activeStoreMode;
        }
        set {
            this.activeStoreMode = value;
            PlayerPrefs.SetString("activeStoreMode", value.ToString());
        }
    }

    /// <summary>
    /// Restores persisted state before any other method reads it. When a key is absent, the field
    /// keeps its default, which is false or the StoreMode member with value zero.
    /// </summary>
    void Awake() {
        Debug.Log("Taal: " + Application.systemLanguage.ToString());
        if (PlayerPrefs.HasKey("isPremiumBought")) {
            this.isPremiumBought = true;
        }

        if(PlayerPrefs.HasKey("activeStoreMode")) {

            this.activeStoreMode = (StoreMode)System.Enum.Parse(typeof(StoreMode), PlayerPrefs.GetString("activeStoreMode"));
        }
    }

    /// <summary>
    /// The mode is chosen only once. After the first decision the key exists, so later calls only
    /// reapply the GUI. The configured mode is used only when the first app-start day is not
    /// earlier than PremiumAfterDay, the screen is taller than smallScreenHeight and the system
    /// language is in the filter. Example: with PremiumAfterDay 3 and FirstAppStartDay 1, the first
    /// test fails, so AddsOnly is stored and kept on every later launch.
    /// </summary>
    public void DecideActiveStoreMode() {
        if(!PlayerPrefs.HasKey("activeStoreMode")) {
            if(!(Singleton<DayTool>.Instance.FirstAppStartDay < SettingsTheme.PremiumAfterDay) &&
                (Screen.height > SettingsTheme.smallScreenHeight) &&
                (SettingsTheme.PremiumLanguageFilter.Contains(Application.systemLanguage))) {
                this.ActiveStoreMode = SettingsTheme.UsedStoreMode;
            }
            else { this.ActiveStoreMode = StoreMode.AddsOnly; }
        }
        Debug.Log("Unity IAP: Storemode " + this.ActiveStoreMode.ToString());
        setGuiForStoreMode();
    }

    /// <summary>
    /// A bought premium selects the free layout whatever the mode is. In the first two branches the
    /// premium blocks of the create and save popups are hidden only in the simple theme, so in
    /// other themes they keep their editor state. The open-coloring-page blocks are switched on
    /// only in the subscription and premium branches.
    /// </summary>
    void setGuiForStoreMode() {
        if (this.ActiveStoreMode == StoreMode.AddsOnly || this.IsPremiumBought) {
            this.popupCreateColoringFromMandalaFreeContent.SetActive(true);
            if(SettingsTheme.IsSimpleTheme) {
                this.popupCreateColoringFromMandalaPremiumContent.SetActive(false);
            }
            this.popupCreateColoringFromMandalaSubscribeContent.SetActive(false);
            this.popupSaveColoringFromMandalaFreeContent.SetActive(true);
            if (SettingsTheme.IsSimpleTheme) {
                this.popupSaveColoringFromMandalaPremiumContent.SetActive(false);
            }
            this.popupSaveColoringFromMandalaSubscriptionContent.SetActive(false);
            this.popupPromoPopupNoAdsContent.SetActive(true);
            this.popupPromoPopupSubscribeContent.SetActive(false);
            this.popupPremiumPopupNoAdsContent.SetActive(true);
            this.popupPremiumPopupSubscribeContent.SetActive(false);
        } else if(this.ActiveStoreMode == StoreMode.Subscription) {
            this.popupOpenColoringPageSubscribeContent.SetActive(true);
            this.popupCreateColoringFromMandalaFreeContent.SetActive(false);
            if (SettingsTheme.IsSimpleTheme) {
                this.popupCreateColoringFromMandalaPremiumContent.SetActive(false);
            }
            this.popupCreateColoringFromMandalaSubscribeContent.SetActive(true);
            this.popupSaveColoringFromMandalaFreeContent.SetActive(false);
            if (SettingsTheme.IsSimpleTheme) {
                this.popupSaveColoringFromMandalaPremiumContent.SetActive(false);
            }
            this.popupSaveColoringFromMandalaSubscriptionContent.SetActive(true);
            this.popupPromoPopupNoAdsContent.SetActive(false);
            this.popupPromoPopupSubscribeContent.SetActive(true);
            this.popupPremiumPopupNoAdsContent.SetActive(false);
            this.popupPremiumPopupSubscribeContent.SetActive(true);
        }else if (this.activeStoreMode == StoreMode.BuyPremium){
            this.popupOpenColoringPagePremiumContent.SetActive(true);
            this.popupCreateColoringFromMandalaFreeContent.SetActive(false);
            this.popupCreateColoringFromMandalaPremiumContent.SetActive(true);
            this.popupCreateColoringFromMandalaSubscribeContent.SetActive(false);
            this.popupSaveColoringFromMandalaFreeContent.SetActive(false);
            this.popupSaveColoringFromMandalaPremiumContent.SetActive(true);
            this.popupSaveColoringFromMandalaSubscriptionContent.SetActive(false);
            this.popupPromoPopupNoAdsContent.SetActive(true);
            this.popupPromoPopupSubscribeContent.SetActive(false);
            this.popupPremiumPopupNoAdsContent.SetActive(true);
            this.popupPremiumPopupSubscribeContent.SetActive(false);
        }
    }

    /// <summary>
    /// Ads-only and premium modes share one no-ads price, which is passed to SettingsLocale.
    /// Subscription mode instead writes the monthly and yearly prices into each popup's own labels.
    /// </summary>
    public void SetPricesInGui() {
        if (this.ActiveStoreMode == StoreMode.AddsOnly || this.ActiveStoreMode == StoreMode.BuyPremium) {
            SettingsLocale.instance.setLocalizedPrice(Singleton<IapStore>.Instance.GetLocalizedPrice("noads"));
        } else if (this.ActiveStoreMode == StoreMode.Subscription) {
            this.priceMonthlyOnOpenColoringPage.text = Singleton<IapStore>.Instance.GetLocalizedPrice("monthly");
            this.priceYearlyOnOpenColoringPage.text = Singleton<IapStore>.Instance.GetLocalizedPrice("yearly");

            this.priceMonthlyOnCreateFromMandala.text = Singleton<IapStore>.Instance.GetLocalizedPrice("monthly");
            this.priceYearlyOnCreateFromMandala.text = Singleton<IapStore>.Instance.GetLocalizedPrice("yearly");

            this.priceMonthlyOnSaveMandala.text = Singleton<IapStore>.Instance.GetLocalizedPrice("monthly");
            this.priceYearlyOnSaveFromMandala.text = Singleton<IapStore>.Instance.GetLocalizedPrice("yearly");

            this.priceMonthlyOnPremiumPopup.text = Singleton<IapStore>.Instance.GetLocalizedPrice("monthly");
            this.priceYearlyOnPremiumPopup.text = Singleton<IapStore>.Instance.GetLocalizedPrice("yearly");

            this.priceMonthlyOnPromoPopup.text = Singleton<IapStore>.Instance.GetLocalizedPrice("monthly");
            this.priceYearlyOnPromoPopup.text = Singleton<IapStore>.Instance.GetLocalizedPrice("yearly");
        }
    }


    //
    // TRIES
    //

    public void TryLoadingColoringPage(ColoringPageThumbnail thumb) {

        // Ignores taps while a page is still loading. It returns before the flags are cleared, so
        // any pending action stays untouched.
        if(Singleton<Coloring>.Instance.BusyLoadingColoringPage) {
            return;
        }
        // Clears pending actions left by an earlier, abandoned popup, so a later video or purchase
        // cannot resume the wrong action.
        this.setBusyWithNothing();

        // Unlocked pages, a bought premium and ads-only mode all load at once. Only a locked page
        // in premium or subscription mode reaches the popup.
        if(!thumb.IsLocked || this.isPremiumBought || (this.activeStoreMode == StoreMode.AddsOnly)) {
            Singleton<Coloring>.Instance.loadKleurplaatFromImage(thumb);
        } else {
            // Stored before the popup opens, because the video and purchase handlers load this
            // thumb later.
            this.activeThumb = thumb;
            // Without a network, only a notification is shown and the page stays closed.
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                PopupManager.instance.ShowNotification("This is a premium coloring page. Please connect to internet..");
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.PremiumFunction, "LockedColoring", "NoInternet", -9999);
            } else {
                PopupManager.instance.OpenPopup(PopupType.Premium);
                AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.PremiumFunction, "LockedColoring", "ShowPopup", -9999);

            }
        }
    }

    public void TryCreateColoringPageFromMandala() {

        this.setBusyWithNothing();

        // Does nothing when the creator has no mandala ready.
        if (Singleton<MandalaCreator>.Instance.IsMandalaAvailableForColoring) {

            if (isPremiumBought || (this.ActiveStoreMode == StoreMode.AddsOnly)) {
                PopupManager.instance.OpenPopup(PopupType.MakeColoringpageOfMandala);

            } else {
                if (Application.internetReachability == NetworkReachability.NotReachable) {
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.PremiumFunction, "CreateMandala", "ShowPopup", -9999);
                } else {
                    PopupManager.instance.OpenPopup(PopupType.MakeColoringpageOfMandala);
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.PremiumFunction, "CreateMandala", "ShowPopup", -9999);
                }

            }
        }
    }

    public void TrySaveCreatedMandala() {
        this.setBusyWithNothing();

        // In a paid mode with no network, the save is handled through the creator's No handler of
        // the save popup instead of opening the popup.
        if (isPremiumBought || (this.ActiveStoreMode == StoreMode.AddsOnly)) {
            PopupManager.instance.OpenPopup(PopupType.SaveMandalaGoingHome);
        } else {
            if(Application.internetReachability == NetworkReachability.NotReachable) {
                Singleton<MandalaCreator>.Instance.handleNoButtonOnSavePopup();
            } else {
                PopupManager.instance.OpenPopup(PopupType.SaveMandalaGoingHome);
            }
        }
    }

    ////
    //// REWARDED VIDEOS
    ////

    public void ShowRewardeVideoForLoadingColoringpage() {
        // Set before the video starts so that onRewardedVideoCompleted loads activeThumb. These
        // video entry points do not clear the other flags; the Try methods clear them when the
        // popup is opened.
        this.busyWithOpeningColoringPage = true;
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "LockedColoring", null, -9999);
        this.ShowRewardedVideo();
    }

    public void ShowRewardeVideoForCreateColoringFromMandala() {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "CreateColoringFromMandala", null, -9999);
        this.busyWithCreateColoringPageFromMandala = true;
        this.ShowRewardedVideo();
    }

    public void ShowRewardeVideoForSaveColoringFromMandala() {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.AdRewardedShown, "SavingMandala", null, -9999);
        this.busyWithSavingCreatedMandala = true;
        this.ShowRewardedVideo();
    }

    private void ShowRewardedVideo() {
  
        // When no video is ready, a fetch is started and the pending action runs at once without a
        // video. The flags are then cleared and all popups closed.
        if(AdinCube.Rewarded.IsReady()) {
            Singleton<AdvertisingManager>.Instance.ShowRewardedVideo();
        } else {
            AdinCube.Rewarded.Fetch();
            // Checked in the same order as in onRewardedVideoCompleted. If several flags are set,
            // opening a page wins over creating, which wins over saving.
            if(this.busyWithOpeningColoringPage) {
                Singleton<Coloring>.Instance.loadKleurplaatFromImage(this.activeThumb);
            } else if(this.busyWithCreateColoringPageFromMandala) {
                Singleton<MandalaCreator>.Instance.CreateColoringPage();
            } else if(this.busyWithSavingCreatedMandala) {
                Singleton<MandalaCreator>.Instance.handleYesButtonOnSavePopup();
            }
            this.setBusyWithNothing();
            PopupManager.instance.CloseAllPopups();
        }
    }

    /// <summary>
    /// Closes the popups first, then resumes the pending action. If activeThumb is null, the
    /// opening-page branch is skipped and the mandala flags are checked instead.
    /// </summary>
    public void onRewardedVideoCompleted() {
        PopupManager.instance.CloseAllPopups();
        if ((this.activeThumb != null) && this.busyWithOpeningColoringPage) {
            Singleton<Coloring>.Instance.loadKleurplaatFromImage(this.activeThumb);
        } else if(this.busyWithCreateColoringPageFromMandala) {
            Singleton<MandalaCreator>.Instance.CreateColoringPage();
        } else if(this.busyWithSavingCreatedMandala) {
            Singleton<MandalaCreator>.Instance.handleYesButtonOnSavePopup();
        }

        // Cleared afterwards so that a repeated completion callback resumes nothing.
        this.setBusyWithNothing();
    }


    ////
    //// IAP
    ////


    public void buyPremiumFromOpenColoringPage() {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuyNoads, "LockedColoring", null, -9999);
        // Clears any other pending action before marking this one, so setPremiumBought resumes
        // exactly this action when it receives a purchase.
        this.setBusyWithNothing();
        this.busyWithOpeningColoringPage = true;
        Singleton<IapStore>.Instance.PurchaseNoAds();
    }

    public void buyPremiumFromCreateColoringPageFromCreator() {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuyNoads, "CreateColoringFromMandala", null, -9999);
        this.setBusyWithNothing();
        this.busyWithCreateColoringPageFromMandala = true;
        Singleton<IapStore>.Instance.PurchaseNoAds();
    }

    public void buyPremiumFromSaveColoringPageFromCreator() {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuyNoads, "SavingMandala", null, -9999);
        this.setBusyWithNothing();
        this.busyWithSavingCreatedMandala = true;
        Singleton<IapStore>.Instance.PurchaseNoAds();
    }

    /// <summary>
    /// Logs the raw period string before mapping it to a product name.
    /// </summary>
    public void subscribeFromOpenColoringPage(string subscriptionPeriod) {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuySubscripion, "Period", subscriptionPeriod, -9999);

        this.setBusyWithNothing();
        this.busyWithOpeningColoringPage = true;
        string subscriptionName;
        // Maps the period to a product name. 'yearly' and 'monthly' pass through unchanged, and
        // any other value, including null, becomes 'weekly'. Example: 'annual' purchases 'weekly'.
        if(subscriptionPeriod == "yearly") {
            subscriptionName = "yearly";
        } else if(subscriptionPeriod == "monthly") {
            subscriptionName = "monthly";
        }
        else {
            subscriptionName = "weekly";
        }
        Singleton<IapStore>.Instance.PurchaseProduct(subscriptionName);
    }

    public void subscribeFromCreateColoringPageFromCreator(string subscriptionPeriod) {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuySubscripion, "Period", subscriptionPeriod, -9999);

        this.setBusyWithNothing();
        // Uses the same period mapping as subscribeFromOpenColoringPage but marks creating a
        // coloring page from the mandala as pending.
        this.busyWithCreateColoringPageFromMandala = true;
        string subscriptionName;
        if(subscriptionPeriod == "yearly") {
            subscriptionName = "yearly";
        } else if(subscriptionPeriod == "monthly") {
            subscriptionName = "monthly";
        } else {
            subscriptionName = "weekly";
        }
        Singleton<IapStore>.Instance.PurchaseProduct(subscriptionName);
    }

    public void subscribeFromSaveColoringPageFromCreator(string subscriptionPeriod) {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuySubscripion, "Period", subscriptionPeriod, -9999);

        this.setBusyWithNothing();
        // Uses the same period mapping but marks saving the created mandala as pending.
        this.busyWithSavingCreatedMandala = true;
        string subscriptionName;
        if(subscriptionPeriod == "yearly") {
            subscriptionName = "yearly";
        } else if(subscriptionPeriod == "monthly") {
            subscriptionName = "monthly";
        }
        else {
            subscriptionName = "weekly";
        }
        Singleton<IapStore>.Instance.PurchaseProduct(subscriptionName);
    }

    public void subscribeFromPromoPopup(string subscriptionPeriod) {
        AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.BuySubscripion, "Period", subscriptionPeriod, -9999);

        // No pending flag is set afterwards, so a purchase from the promo popup updates premium
        // state and resumes no action.
        this.setBusyWithNothing();
        string subscriptionName;
        if(subscriptionPeriod == "yearly") {
            subscriptionName = "yearly";
        } else if(subscriptionPeriod == "monthly") {
            subscriptionName = "monthly";
        }
        else {
            subscriptionName = "weekly";
        }
        Singleton<IapStore>.Instance.PurchaseProduct(subscriptionName);
    }

    //
    // CHECK / RESET BUSYWITH..
    //

    public void setBusyWithNothing() {
        // Clears only the three flags and keeps activeThumb. The opening-page resume paths also
        // require busyWithOpeningColoringPage, so a leftover thumb is not loaded by itself.
        this.busyWithOpeningColoringPage = false;
        this.busyWithCreateColoringPageFromMandala = false;
        this.busyWithSavingCreatedMandala = false;
    }

    /// <summary>
    /// Acts only when the state changes. It then persists the state, reapplies popup content, locks
    /// or unlocks all pages in the two paid modes, closes popups and, on a purchase, stops the
    /// no-ads promo and resumes the pending action. Example: true arriving while already bought
    /// skips all of this but still clears the pending flags.
    /// </summary>
    public void setPremiumBought(bool bought) {
        Debug.Log("Unity IAP: setPremiumBought " + bought);

        if(this.isPremiumBought != bought) {
            this.IsPremiumBought = bought;
            setGuiForStoreMode();

            if(this.ActiveStoreMode == StoreMode.BuyPremium || this.ActiveStoreMode == StoreMode.Subscription) {
                // The argument is the inverse of bought, so removing premium in a paid mode locks
                // every page again.
                InitColoringpageIndex.instance.LockAllColoringPages(!bought);
            }
            PopupManager.instance.CloseAllPopups();
            if (bought) {
                PopupManager.instance.SetDontAsk(PopupType.NoAdsPromo);
                if (busyWithOpeningColoringPage && activeThumb != null) {
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.IAPBoughtFrom, "LockedColoring", null, -9999);
                    Singleton<Coloring>.Instance.loadKleurplaatFromImage(this.activeThumb);

                } else if (busyWithCreateColoringPageFromMandala) {
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.IAPBoughtFrom, "CreateColoringFromMandala", null, -9999);
                    Singleton<MandalaCreator>.Instance.CreateColoringPage();

                } else if (busyWithSavingCreatedMandala) {
                    AnalyticsHandler.LogDefaultActivityEvent(AnalyticsHandler.LogType.IAPBoughtFrom, "SavingMandala", null, -9999);
                    Singleton<MandalaCreator>.Instance.handleYesButtonOnSavePopup();
                    
                }
            }
        }
        // Runs on every call, even when the state did not change, so a repeated report also drops
        // the pending action.
        this.setBusyWithNothing();
    }
}
