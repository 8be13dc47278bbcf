using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;

/**
 * The Advertising Manager class is a singleton class that handles all the advertisings.
 */

public class AdvertisingManager : Singleton<AdvertisingManager> {

    private const int MAX_BANNER_INIT_FAILURES = 10;

    bool isInitStarted = false;
    bool isInitDone = false;
    bool isCoroutineForCheckingInternetRunning = false;
    int bannerInitFailures = 0;


    // UI
    [SerializeField]
    public GameObject GUIContainer;
    [SerializeField]
    public GameObject functionBar;
    [SerializeField]
    public GameObject selectBar;
    [SerializeField]
    public GameObject indexScreen;
    [SerializeField]
    public GameObject popupContainer;
    [SerializeField]
    public GameObject backGround;
    
    AdinCube.Banner.Size bannerSize = AdinCube.Banner.Size.SMART_BANNER;

    bool showAds = true;
    bool boolGuiSetForNoAds = false;

    public bool BusyWithInterstitial { get; private set; }
    public bool ShouldBannerBeShown { get; private set; }
    public bool IsBannerBeingShown { get; private set; }

    private float lastTimeInterstitialShown = 0;
    private bool IsPageOpenedWithRewardedVideo = false; // otherwise interstitial videos come up far too often (since one is shown when coming back from some rewarded videos)


    public bool ShowAds
    {
        get { return showAds; }
        set { showAds = value; }
    }  
                


    // Initiate the Ad Manager
    void Awake() {
        BusyWithInterstitial = false;
        ShouldBannerBeShown = true;
        InitializeAdvertising();
    }

    // DESC: initialize all advertisingproviders the app uses
    public void InitializeAdvertising() 
    {
        // Return if initializing is already started earlier on
        // This prevents excessive loading on transitions between scenes causing ads to be loaded for seconds on the new scene
        if (!isInitStarted)
        {
            StartCoroutine(startUpRoutine());
        }
        // Set outside the check so later calls, such as from a new scene, never start a second
        // startup routine.
        isInitStarted = true;
    }


    // Set GUI container for banner height
    public void setGUIContainerForBannerHeight() 
    {
        GUIContainer.GetComponent<RectTransform>().offsetMin = new Vector2(0, GetBannerHeight());
        if (!showAds)
        {
            setGuiForNoAds();
        }
    }
    
    IEnumerator startUpRoutine() 
    {
	    // Each yield waits one frame, so the premium flag is read only after two frames.
	    yield return 1;
	    yield return 1;
        Debug.Log("Unity IAP: startUpRoutine for ads  IsPremiumBought = " + Singleton<ColoringPageStore>.Instance.IsPremiumBought.ToString());
        if(Singleton<ColoringPageStore>.Instance.IsPremiumBought == true)
	    {
           this.showAds = false;
           RemoveAllAds();
        } else if (showAds) {
            initAds();
        }
	}

    void initAds(){

        AdinCube.SetAndroidAppKey(SettingsTheme.AdinCubeID);

        // When offline, poll every 10 seconds until initialisation completes; the running flag
        // stops a second poll from starting and is never cleared.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if (!isCoroutineForCheckingInternetRunning)
            {
                StartCoroutine(KeepCheckingForInternet());
            }
        }
        else
        {
            // Must be set before initBanners, which does nothing until it is true; it also ends
            // the internet poll.
            isInitDone = true;
            initBanners();
            initInterstitials();
            // Rewarded videos only load for a store mode other than None and non-premium users.
            if(Singleton<ColoringPageStore>.Instance.ActiveStoreMode != StoreMode.None && (Singleton<ColoringPageStore>.Instance.IsPremiumBought == false)){
                initRewardedVideo();
            }

        }

    }

    IEnumerator KeepCheckingForInternet()
    {
        isCoroutineForCheckingInternetRunning = true;
        while (!isInitDone) {
            yield return new WaitForSeconds(10);
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                initAds();
            }
        }
    }


    void initRewardedVideo() { 
        AdinCube.Rewarded.Fetch();
        AdinCubeRewardedEventManager.OnAdCompleted += onRewardeVideoCompleted;
        AdinCubeRewardedEventManager.OnAdCompleted += Singleton<ColoringPageStore>.Instance.onRewardedVideoCompleted;
        AdinCubeRewardedEventManager.OnError += onRewardeVideoError;
        AdinCubeRewardedEventManager.OnAdHidden += onRewardedHidden;
    }

    public void ShowRewardedVideo() {
        AdinCube.Rewarded.Show();
    }

    void onRewardedHidden() {
        AdinCube.Rewarded.Fetch();
    }

    void onRewardeVideoCompleted()
    {
        AdinCube.Rewarded.Fetch();
        // Skips the next interstitial once and restarts its cooldown, since returning from a
        // rewarded video would otherwise trigger one.
        IsPageOpenedWithRewardedVideo = true;
        lastTimeInterstitialShown = Time.realtimeSinceStartup;
    }

    void onRewardeVideoError(string errorcode)
    {
        Debug.Log("Unitytest: error while showing video: code " + errorcode);
    }

    void initBanners() {
        if (showAds)
        {
            if (ShouldBannerBeShown)
            {
                if (isInitDone)
                {
                    initAdincubeBanner();
                }
            }
        }
    }

    void initAdincubeBanner() {
        Debug.Log("Ads: Init banner");
        AdinCube.Banner.Show(bannerSize, AdinCube.Banner.Position.BOTTOM);
        
        // Remove before add: this runs again on every retry and resize, and handlers must not pile
        // up.
        AdinCubeBannerEventManager.OnAdShown -= OnAdincubeBannerShown;
        AdinCubeBannerEventManager.OnError -= OnBannerError;
        AdinCubeBannerEventManager.OnAdShown += OnAdincubeBannerShown;
        AdinCubeBannerEventManager.OnError += OnBannerError;

        PopupManager.instance.afterClosePopup -= AfterClosePopups;
        PopupManager.instance.afterClosePopup += AfterClosePopups ;
    }

    private void AfterClosePopups () {
        Debug.Log("Ads: closing popup");
        showBanner(true);
    }

    void OnBannerError(string ErrorCode) {
        bannerInitFailures++; // Prevents eternal loop to start each time an in app purchase is completed and back at the mainmenu.
        Debug.Log("Ads: Error banner: " + ErrorCode);

        // At most 10 retries; the counter is never reset, so after that an error no longer
        // re-shows the banner.
        if (bannerInitFailures <= MAX_BANNER_INIT_FAILURES)
        {
            initBanners();
        }
    }
    void OnAdincubeBannerShown()
    {
        Debug.Log("Ads: Banner shown");
        IsBannerBeingShown = true;
        // GetBannerHeight is in thousandths of the screen height; 90 on a 1920 px screen gives 173
        // px.
        int bannerHeightDb = Mathf.RoundToInt(GetBannerHeight() / 1000f * Screen.height);
        float resolutionFactorDPIheight = 1f;
        if (Screen.dpi > 470) {
            resolutionFactorDPIheight = 3f;
        } else if (Screen.dpi > 310) {
            resolutionFactorDPIheight = 2f;
        } else if (Screen.dpi > 230) {
            resolutionFactorDPIheight = 1.5f;
        }
        // Only a smart banner taller than the reserved space is swapped, so after one switch no
        // further resizing happens.
        if (AdinCube.Banner.GetHeight() > bannerHeightDb && bannerSize == AdinCube.Banner.Size.SMART_BANNER)
        { 
            AdinCube.Banner.Hide();
            // Use the landscape smart banner only if the reserved space holds 90 units scaled by
            // density, e.g. 180 px above 310 dpi; otherwise use the small banner.
            if (bannerHeightDb >= 90 * resolutionFactorDPIheight)
            {
                bannerSize = AdinCube.Banner.Size.SMART_BANNER_LANDSCAPE;
            }
            else
            {
				bannerSize = AdinCube.Banner.Size.SMALL_BANNER;
            }
            initBanners ();
        }
    }

    public void initInterstitials() {
        if (!showAds) return;
        AdinCubeInterstitialEventManager.OnAdHidden += OnInterstitialHidden;
        AdinCubeInterstitialEventManager.OnAdClicked += OnInterstitialClicked;
        AdinCube.Interstitial.Init();
    }

    // DESC: removes all ads which might be active at the moment.
    public void RemoveAllAds() {
        showAds = false;
        if (!boolGuiSetForNoAds)
        {
            setGuiForNoAds();
        }
        IsBannerBeingShown = false;
        AdinCube.Banner.Hide();
    }

    // DESC: Makes sure there isn't a gap where the bottombar is if ads are removed
    void setGuiForNoAds()
    {
        // Extends these panels down by GUIContainer's current bottom offset, which cancels the
        // space kept for the banner.
        functionBar.GetComponent<RectTransform>().offsetMin = new Vector2(functionBar.GetComponent<RectTransform>().offsetMin.x, -1 * GUIContainer.GetComponent<RectTransform>().offsetMin.y);
        indexScreen.GetComponent<RectTransform>().offsetMin = new Vector2(0, -1 * GUIContainer.GetComponent<RectTransform>().offsetMin.y);
        popupContainer.GetComponent<RectTransform>().offsetMin = new Vector2(0, -1 * GUIContainer.GetComponent<RectTransform>().offsetMin.y);
        backGround.SetActive(false);
        boolGuiSetForNoAds = true;
    }

    // Show or hide banner
    public void showBanner(bool show) 
    {
        
        Debug.Log("Ads: Run show banner. try to set to: " + show.ToString());
        // Stored even when ads are off or the banner is already up, so later banner inits follow
        // it.
        ShouldBannerBeShown = show;
        if (show && ShowAds)
        {
            if (!IsBannerBeingShown)
            {
                Debug.Log("Ads: Set Show Banner to: " + show.ToString());
                initBanners();
            }
        }
        else
        {
            // Hiding is only sent once initialisation is done.
            if (isInitDone)
            {
                if (!show)
                {
                    Debug.Log("Ads: Set Show Banner to: " + show.ToString());
                    IsBannerBeingShown = false;
                    AdinCube.Banner.Hide();
                }
            }
        }
    }

    public void HandleBackButton()
    {
            
    }

    // Differ between interstitials going away because of link going through or because of removal
    private void OnInterstitialClicked()
    {
        // Both close paths clear the busy flag and notify listeners; only a click tells
        // PopupManager an interstitial opened.
        PopupManager.instance.InterstitialOpened();
        BusyWithInterstitial = false;
        if (OnInterstitialClosed != null) OnInterstitialClosed(); 
    }

    // Differ between interstitials going away because of link going through or because of removal
    private void OnInterstitialHidden()
    {
        // Only a dismissal, not a click, triggers the promo popup for this moment.
        PopupManager.instance.handlePromoPopupMoment(PromoMoment.InterstitialClose);
        BusyWithInterstitial = false;
        if (OnInterstitialClosed != null) OnInterstitialClosed();
    }

    // DESC: Show the interstitial, is supposed to be called at right moments by other classes.
    public void ShowInterstitial()
    {
        WriteLog.Write("Try showing interstitial");
        WriteLog.Write("RemoteSettings.Settings.seconds_between_interstitials = " + RemoteSettings.Settings.seconds_between_interstitials.ToString());

        // Whole seconds since a fixed local-time reference; PopupManager.FirstStartSecond is
        // compared against it, so both use the same scale.
        int currentTimeSecond = (int)((System.DateTime.Now - new System.DateTime(2015, 1, 1)).TotalSeconds); 
        // Shown only after the first-ad delay, once the cooldown has passed or none was shown yet
        // (0), not right after a rewarded video, and after init.
        if (showAds && currentTimeSecond - PopupManager.FirstStartSecond > RemoteSettings.Settings.seconds_before_first_video_ad
            && (lastTimeInterstitialShown == 0 || Time.realtimeSinceStartup - lastTimeInterstitialShown > RemoteSettings.Settings.seconds_between_interstitials)
            && IsPageOpenedWithRewardedVideo == false && isInitDone == true)
        {
            // Drawing is turned off as soon as the checks pass, even if no ad turns out to be
            // ready.
            Singleton<DrawerMain>.Instance.DrawingEnabled = false;
            if (AdinCube.Interstitial.IsReady() == true)
            {
                BusyWithInterstitial = true;
                AdinCube.Interstitial.Show();
                Util.Logging.AnalyticsHandler.LogDefaultActivityEvent (Util.Logging.AnalyticsHandler.LogType.InterstitialShown, null, null, -9999);
                lastTimeInterstitialShown = Time.realtimeSinceStartup;
            }
            else
            {
                // No ad is ready, but listeners are still told it closed so the caller's flow
                // continues.
                if (OnInterstitialClosed != null) OnInterstitialClosed();
                BusyWithInterstitial = false;
            }
        }
        else
        {
            // Blocked: listeners are notified at once.
            if (OnInterstitialClosed != null) OnInterstitialClosed();
        }

        // The rewarded-video suppression covers exactly one call, whatever its outcome.
        IsPageOpenedWithRewardedVideo = false;
    }

    public void AfterInterstitialClosed()
    {
        if (OnInterstitialClosed != null) OnInterstitialClosed();
    }

    //DESC: Recalculate how high AdUnit is displayed within the GUI.
    //      Depends on the current resolution and the dp of the display.
    public int GetBannerHeight()
    {
        // 100 means 10% of the screen height.
        if (Screen.dpi == 0) // The default on an (at least) windows editor
            return 100;

        // Calculate screen diagonal
        float screenDiagonalInches = Mathf.Sqrt(Mathf.Pow(Screen.width / Screen.dpi, 2) + Mathf.Pow(Screen.height / Screen.dpi, 2));
        float height = 90f; // 50f on low end devices, 90f on middle to higher end devices

        if (screenDiagonalInches < 6f) // Let's assume that if tablet is < than 6 inches, we have a low end one. 
        {
            height = 50f;
        }
        // Increase with 15%, since that way ad falls away under soft buttons on android (which you can remove by goig into immersive mode, but is still always a good thing to prevent shrinkage caused by it which would cause advertising big gaps and jumps to happen on different Android OS device versions).
        height *= 1.15f;
        // unless really large; tablet, then increase even more.
        if (screenDiagonalInches > 6f && Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // iOS above 6 inches: 90 × 1.15 × 1.15 ≈ 119 units.
            height *= 1.15f;
        }

        // Based on a device with resolution 800x480 and device dpi of 160dp
        return Mathf.RoundToInt(height * Screen.dpi / 160f / Screen.height * 1000f);
    }
        

	public delegate void onInterstitialClosed();
	public onInterstitialClosed OnInterstitialClosed;
}
