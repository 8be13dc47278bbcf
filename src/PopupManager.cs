/*
 * Coordinates every popup and promotional popup in the scene. Start counts app launches, records
 * the first-launch time, and indexes PopupScreen and PromoPopupScreen objects by type, dropping
 * promos that the device, theme or stored opt-outs exclude. Focus changes and ad events feed
 * handlePromoPopupMoment, which picks a remotely configured promo and opens it only when the
 * timing and launch-count rules pass. OpenPopup closes whatever popup is open before showing the
 * next, and closing a promo removes it from the available list for the rest of the session. A
 * back-button exit attempt is remembered and quits the app on the next close or refocus.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PopupManager : MonoBehaviour
{
	private static PopupManager _instance;

	public delegate void AfterClosePopup();

	/// <summary>
	/// Keyed by each screen's Type. Start fills it with Dictionary.Add, so two screens sharing a
	/// Type throw there. Promo screens are PopupScreen subclasses, so they appear here too.
	/// </summary>
	private Dictionary<PopupType, PopupScreen> AllPopupScreens = new Dictionary<PopupType, PopupScreen>();

	/// <summary>
	/// Holds the promos still offerable this session. Only Start adds entries, and
	/// RemovePromoFromAvailableList takes them out.
	/// </summary>
	private Dictionary<PopupType, PromoPopupScreen> AllPromoScreens = new Dictionary<PopupType, PromoPopupScreen>();

	/// <summary>
	/// Launch count, incremented once per Start and persisted, so the first launch reads 1.
	/// </summary>
	private static int startNumber;

	/// <summary>
	/// Seconds from a fixed epoch to the first launch. It is written once and reused by the
	/// first-promo delay check.
	/// </summary>
	private static int firstStartSecond;

	private bool adClicked;

	private bool appStartPromoHandled;

	/// <summary>
	/// Set when the app-close promo moment runs. After that, ClosePopup or regaining focus quits
	/// the app.
	/// </summary>
	private bool appExitByBackButtonTried;

	/// <summary>
	/// Keeps OnApplicationFocus idle until Start has filled the dictionaries and counters.
	/// </summary>
	private bool appStartHandled;

	private string specificAppPackageName;

	public AfterClosePopup afterClosePopup;

	public GameObject waitPanel;

	public Animator WaitForIAPRestoreAnimator;

	public Animator WaitForIAPAnimator;

	public Image SpecificAppIcon;

	public Text SpecificAppText;

	public Text NotificationText;

	public Text EbookSendText;

	public static PopupManager instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = UnityEngine.Object.FindObjectOfType<PopupManager>();
			}
			return _instance;
		}
	}

	public static int StartNumber
	{
		get
		{
			return startNumber;
		}
	}

	public static int FirstStartSecond
	{
		get
		{
			return firstStartSecond;
		}
	}

	/// <summary>
	/// Persisted so that Start can restore a click left over from the previous run.
	/// </summary>
	public bool AdClicked
	{
		get
		{
			return adClicked;
		}
		set
		{
			adClicked = value;
			if (value)
			{
				PlayerPrefs.SetInt("AdClicked", 1);
			}
			else
			{
				PlayerPrefs.SetInt("AdClicked", 0);
			}
		}
	}

	private void Awake()
	{
		// Re-runs the specific-app selection whenever remote settings arrive, so a later fetch can
		// change the chosen app.
		RemoteSettings.OnRemoteSettingsRetrieved += SetSpecificAppPopup;
	}

	private void Start()
	{
		startNumber = PlayerPrefs.GetInt("startnumber");
		startNumber++;
		PlayerPrefs.SetInt("startnumber", startNumber);
		firstStartSecond = PlayerPrefs.GetInt("firstStartSecond");
		// GetInt returns 0 for a missing key, so a value below 1 means no first-launch time is
		// stored yet and the current second count is recorded.
		if (firstStartSecond < 1)
		{
			TimeSpan timeSpan = DateTime.Now - new DateTime(2015, 1, 1);
			firstStartSecond = (int)timeSpan.TotalSeconds;
			PlayerPrefs.SetInt("firstStartSecond", firstStartSecond);
		}
		if (PlayerPrefs.GetInt("AdClicked") == 1)
		{
			AdClicked = true;
		}
		// Start runs after every Awake, so each PromoPopupScreen has already loaded its stored
		// DontAsk flag and opted-out promos are skipped below.
		foreach (PopupScreen popupScreen in UnityEngine.Object.FindObjectsOfType<PopupScreen>())
		{
			AllPopupScreens.Add(popupScreen.Type, popupScreen);
		}
		foreach (PromoPopupScreen promoPopupScreen in UnityEngine.Object.FindObjectsOfType<PromoPopupScreen>())
		{
			if (!promoPopupScreen.DontAsk)
			{
				AllPromoScreens.Add(promoPopupScreen.Type, promoPopupScreen);
			}
		}
		// Devices with less memory than the remote threshold never get the review or share-app
		// promos.
		if (SystemInfo.systemMemorySize < RemoteSettings.Settings.min_memory_for_review)
		{
			RemovePromoFromAvailableList(PopupType.Review);
			RemovePromoFromAvailableList(PopupType.FacebookShareApp);
		}
		if (!SettingsTheme.IsEbookAvailable)
		{
			RemovePromoFromAvailableList(PopupType.EbookPromo);
		}
		SetSpecificAppPopup();
		appStartHandled = true;
		// Treats the launch as a focus gain so the app-start promo gets its one chance.
		handleApplicationFocus(true);
	}

	private void OnApplicationFocus(bool focusStatus)
	{
		if (appStartHandled)
		{
			handleApplicationFocus(focusStatus);
		}
	}

	public void handleApplicationFocus(bool focusStatus)
	{
		// The wait panel is hidden on every focus change, both loss and gain.
		ShowWait(false);
		if (!focusStatus)
		{
			return;
		}
		// An email-collection or ebook promo on screen is never interrupted by focus handling.
		if (PopupScreen.CurrentlyOpenPopup == PopupType.GetEmail || PopupScreen.CurrentlyOpenPopup == PopupType.EbookPromo)
		{
			return;
		}
		if (appExitByBackButtonTried)
		{
			UnityEngine.Application.Quit();
		}
		else if (AdClicked && focusStatus)
		{
			// An ad was opened before focus was lost, so the back-from-ad promo is offered. The
			// flag is cleared here as well because handlePromoPopupMoment returns before touching
			// it when ads are off.
			handlePromoPopupMoment(PromoMoment.BackFromOpenedAd);
			AdClicked = false;
		}
		else if (Singleton<Ebook>.Instance.CurrentStatus == EbookPurchaseStatus.NotPurchased || Singleton<Ebook>.Instance.CurrentStatus == EbookPurchaseStatus.BookDownloaded)
		{
			// The app-start promo is tried once per session, and only while the ebook is not
			// purchased or is already downloaded.
			if (!appStartPromoHandled)
			{
				appStartPromoHandled = true;
				handlePromoPopupMoment(PromoMoment.AppStart);
			}
		}
	}

	public bool IsPromoAvailable(PopupType type)
	{
		return AllPromoScreens.ContainsKey(type);
	}

	public void DeleteAllPlayerPrefs()
	{
		PlayerPrefs.DeleteAll();
	}

	/// <summary>
	/// Removing an absent type does nothing. The try also absorbs failures from the index promo
	/// button refresh, which follows every removal.
	/// </summary>
	public void RemovePromoFromAvailableList(PopupType type)
	{
		try
		{
			AllPromoScreens.Remove(type);
			WindowManager.instance.SetIndexPromoButtons();
		}
		catch
		{
		}
	}

	/// <summary>
	/// Goes through PromoPopupScreen.DontAsk, which persists the opt-out and removes the promo. If
	/// the type is no longer listed, the lookup throws and nothing is stored.
	/// </summary>
	public void SetDontAsk(PopupType type)
	{
		try
		{
			AllPromoScreens[type].SetNoMore();
		}
		catch
		{
		}
	}

	public void OpenPopup(PopupType type)
	{
		// Reopening the popup that is already open does nothing, not even logging.
		if (PopupScreen.CurrentlyOpenPopup != type)
		{
			if (PopupScreen.CurrentlyOpenPopup != PopupType.none)
			{
				// ClosePopup also fires afterClosePopup, and after an exit attempt it quits before
				// the new popup shows.
				ClosePopup(PopupScreen.CurrentlyOpenPopup);
			}
			if (type == PopupType.TermsOfUse || type == PopupType.SpecificApp)
			{
				Singleton<AdvertisingManager>.Instance.showBanner(false);
			}
			Util.Logging.AnalyticsHandler.LogScreen(type.ToString());
			Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.OpenPopup, type.ToString(), null, -9999);
			// Throws for a type with no screen in the scene. A promo screen may decline to show,
			// which leaves no popup open.
			AllPopupScreens[type].Show();
		}
	}

	public void ClosePopup(PopupType type)
	{
		// Only the open popup is hidden and dropped from the promo list. The canvas reset, the
		// callback and the quit check run for any type.
		if (PopupScreen.CurrentlyOpenPopup == type)
		{
			AllPopupScreens[type].Hide();
			RemovePromoFromAvailableList(type);
		}
		WindowManager.instance.CanvasToIndexPhase2();
		if (afterClosePopup != null)
		{
			afterClosePopup();
		}
		if (appExitByBackButtonTried)
		{
			UnityEngine.Application.Quit();
		}
	}

	public void ShowWait(bool Status)
	{
		waitPanel.SetActive(Status);
	}

	public void CloseAllPopups()
	{
		// Unlike ClosePopup, this skips CanvasToIndexPhase2 and the quit check. When nothing is
		// open, any lookup failure on none is absorbed.
		try
		{
			RemovePromoFromAvailableList(PopupScreen.CurrentlyOpenPopup);
		}
		catch
		{
		}
		try
		{
			AllPopupScreens[PopupScreen.CurrentlyOpenPopup].Hide();
		}
		catch
		{
		}
		if (afterClosePopup != null)
		{
			afterClosePopup();
		}
	}

	public void ShowNotification(string NotificationString)
	{
		CloseAllPopups();
		// The text is set after closing and before opening, so the notification shows the new
		// message.
		NotificationText.text = NotificationString;
		OpenPopup(PopupType.Notification);
	}

	public void ShowSendMailNotification(string NotificationString)
	{
		CloseAllPopups();
		EbookSendText.text = NotificationString;
		OpenPopup(PopupType.EbookSend);
	}

	public void handlePromoPopupMoment(PromoMoment moment)
	{
		// With ads disabled, no promo moment is handled at all, and the app-close exit flag is not
		// set.
		if (!Singleton<AdvertisingManager>.Instance.ShowAds)
		{
			return;
		}
		string popupList = "";
		switch (moment)
		{
		case PromoMoment.AppStart:
			popupList = RemoteSettings.Settings.popup_at_start;
			break;
		case PromoMoment.AppClose:
			popupList = RemoteSettings.Settings.popup_at_app_close;
			// From now on, any ClosePopup or focus regain quits the app.
			appExitByBackButtonTried = true;
			break;
		case PromoMoment.BackToCanvas:
			popupList = RemoteSettings.Settings.popup_at_back_to_index;
			break;
		case PromoMoment.InterstitialClose:
			popupList = RemoteSettings.Settings.popup_at_interstitial_close;
			break;
		case PromoMoment.BackFromOpenedAd:
			popupList = RemoteSettings.Settings.popup_at_back_from_opened_ad;
			AdClicked = false;
			break;
		default:
			return;
		}
		// A pending ad click overrides whichever moment triggered this call, so the back-from-ad
		// list is used instead.
		if (AdClicked)
		{
			popupList = RemoteSettings.Settings.popup_at_back_from_opened_ad;
			AdClicked = false;
		}
		if (popupList == null)
		{
			return;
		}
		string[] popupNames;
		PopupType popupType = PopupType.none;
		try
		{
			// The list holds comma-separated PopupType names. When there are several, each
			// position is swapped with a random one, so the first available promo varies.
			popupNames = popupList.Split(',');
			if (popupNames.Length > 1)
			{
				for (int j = 0; j < popupNames.Length; j++)
				{
					int swapIndex = UnityEngine.Random.Range(0, popupNames.Length);
					string swapped = popupNames[j];
					popupNames[j] = popupNames[swapIndex];
					popupNames[swapIndex] = swapped;
				}
			}
			// Takes the first name whose promo is still available. An unknown name makes
			// Enum.Parse throw, and the catch drops the whole moment.
			foreach (string value in popupNames)
			{
				popupType = (PopupType)Enum.Parse(typeof(PopupType), value.Trim());
				if (AllPromoScreens.ContainsKey(popupType))
				{
					break;
				}
			}
			// If no name matched, popupType holds the last parsed value and this check returns.
			if (!AllPromoScreens.ContainsKey(popupType) || AllPromoScreens[popupType].DontAsk)
			{
				return;
			}
		}
		catch
		{
			return;
		}
		// Seconds since the same epoch. The check below compares the time since first launch and
		// the time since the last shown promo against remote minimums.
		int now = (int)(DateTime.Now - new DateTime(2015, 1, 1)).TotalSeconds;
		// Launch-count gating applies only to AppStart. With start_delay 3 and start_freq 2,
		// launches 4, 6 and 8 give (n-3-1)%2 == 0 and qualify, while launches 1 to 3 and 5 do not.
		// Other moments need only the two time checks.
		if (now - firstStartSecond > RemoteSettings.Settings.min_seconds_before_first_promoscreen && now - PromoPopupScreen.SecondsLastPromo > RemoteSettings.Settings.min_seconds_between_promoscreens && ((startNumber > RemoteSettings.Settings.start_delay && (startNumber - RemoteSettings.Settings.start_delay - 1) % RemoteSettings.Settings.start_freq == 0L) || moment != PromoMoment.AppStart))
		{
			OpenPopup(popupType);
		}
	}

	public void SetSpecificAppPopup()
	{
		// Picks one app whose package name matches a sprite name in the icon sheet, trying the
		// names in shuffled order.
		string[] packageNames = RemoteSettings.Settings.specific_app_packagename.Split(',');
		Sprite[] iconSprites = Resources.LoadAll<Sprite>("OtherAppIcons/iconsheet");
		bool found = false;
		if (packageNames.Length > 1)
		{
			for (int i = 0; i < packageNames.Length; i++)
			{
				int swapIndex = UnityEngine.Random.Range(0, packageNames.Length);
				string swapped = packageNames[i];
				packageNames[i] = packageNames[swapIndex];
				packageNames[swapIndex] = swapped;
			}
		}
		foreach (string packageName in packageNames)
		{
			foreach (Sprite sprite in iconSprites)
			{
				if (sprite.name == packageName)
				{
					SpecificAppIcon.sprite = sprite;
					specificAppPackageName = packageName;
					found = true;
					break;
				}
			}
			if (found)
			{
				break;
			}
		}
		// Without a matching icon, the specific-app promo is withdrawn for the session.
		if (!found)
		{
			RemovePromoFromAvailableList(PopupType.SpecificApp);
			return;
		}
		// The localized text replaces the default only when the lookup returns something other
		// than a two-space string.
		if (SettingsLocale.GetOtherAppPromoText(specificAppPackageName) != "  ")
		{
			SpecificAppText.text = SettingsLocale.GetOtherAppPromoText(specificAppPackageName);
		}
		// Chinese and Russian system languages switch this text to the built-in Arial font.
		if (UnityEngine.Application.systemLanguage == SystemLanguage.Chinese || UnityEngine.Application.systemLanguage == SystemLanguage.Russian)
		{
			SpecificAppText.font = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;
		}
	}

	public void OpenSpecificAppUrl()
	{
		// The store link carries a referrer naming this popup and the current theme's package
		// name.
		WindowManager.instance.OpenUrl("market://details?id=" + specificAppPackageName + "&referrer=utm_source%3DSpecificAppPopup_" + SettingsTheme.PackageName);
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.OpenStoreSpecificApp, specificAppPackageName, null, -9999);
	}

	/// <summary>
	/// Both overloads only flag the click. The promo follows when focus returns, through
	/// handleApplicationFocus.
	/// </summary>
	public void InterstitialOpened()
	{
		AdClicked = true;
	}

	public void InterstitialOpened(object sender, EventArgs args)
	{
		AdClicked = true;
	}

	/// <summary>
	/// Unlike an interstitial, a banner opening runs the back-from-ad moment at once.
	/// </summary>
	public void BannerOpened(object sender, EventArgs args)
	{
		handlePromoPopupMoment(PromoMoment.BackFromOpenedAd);
	}

	public void ShowSaveSharePopup(bool Status)
	{
		// Edit modes are left before sharing. On iOS the native share runs instead of the popup,
		// and Status is ignored.
		Singleton<StampManager>.Instance.DeactivateStampEditMode(false);
		Singleton<TextManager>.Instance.DeactivateTextEditMode(false);
		if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Singleton<SaveLoad>.Instance.ShareOniOS();
		}
		else if (Status)
		{
			OpenPopup(PopupType.ShareDrawing);
		}
		else
		{
			ClosePopup(PopupType.ShareDrawing);
		}
	}

	public void ShowClearPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.ClearDrawing);
		}
		else
		{
			ClosePopup(PopupType.ClearDrawing);
		}
	}

	public void ShowFacebookPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.FacebookShareApp);
		}
		else
		{
			ClosePopup(PopupType.FacebookShareApp);
		}
	}

	public void ShowMorePopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.OtherApps);
		}
		else
		{
			ClosePopup(PopupType.OtherApps);
		}
	}

	public void ShowIAPPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.NoAds);
			// Both IAP wait animations are reset each time the purchase popup opens.
			WaitForIAPRestore(false);
			WaitForIAP(false);
		}
		else
		{
			ClosePopup(PopupType.NoAds);
		}
	}

	public void ShowNoAdsPromoPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.NoAdsPromo);
		}
		else
		{
			ClosePopup(PopupType.NoAdsPromo);
		}
	}

	public void ShowSpecificAppPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.SpecificApp);
		}
		else
		{
			ClosePopup(PopupType.SpecificApp);
		}
	}

	public void ShowReviewPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.Review);
		}
		else
		{
			ClosePopup(PopupType.Review);
		}
	}

	public void ShowMysteryPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.MysteryQuestion);
		}
		else
		{
			ClosePopup(PopupType.MysteryQuestion);
		}
	}

	public void ShowReviewClean()
	{
		// Shows the screen directly, bypassing OpenPopup: the current popup is not closed,
		// CurrentlyOpenPopup is replaced, and only the screen is logged.
		Util.Logging.AnalyticsHandler.LogScreen("ReviewCleanPopup");
		AllPopupScreens[PopupType.ReviewClean].Show();
	}

	public void ShowEbookPromoPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.EbookPromo);
		}
		else
		{
			ClosePopup(PopupType.EbookPromo);
		}
	}

	public void ShowGetEmailPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.GetEmail);
		}
		else
		{
			ClosePopup(PopupType.GetEmail);
		}
	}

	public void ShowNotificationPopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.Notification);
		}
		else
		{
			ClosePopup(PopupType.Notification);
		}
	}

	public void ShowExampleYoutubePopup(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.ExampleYoutube);
		}
		else
		{
			ClosePopup(PopupType.ExampleYoutube);
		}
	}

	public void ShowMakeColoringPageFromMandala(bool Status)
	{
		// When no mandala is available, both opening and closing are ignored.
		if (Singleton<MandalaCreator>.Instance.IsMandalaAvailableForColoring)
		{
			if (Status)
			{
				OpenPopup(PopupType.MakeColoringpageOfMandala);
			}
			else
			{
				ClosePopup(PopupType.MakeColoringpageOfMandala);
			}
		}
	}

	public void ShowZoomExplain(bool Status)
	{
		// Opens only once ever, tracked by a stored flag. Later calls with true fall through and
		// close it instead.
		if (Status && PlayerPrefs.GetInt("ZoomExplainShown") != 1)
		{
			OpenPopup(PopupType.ZoomExplain);
			PlayerPrefs.SetInt("ZoomExplainShown", 1);
		}
		else
		{
			ClosePopup(PopupType.ZoomExplain);
		}
	}

	public void ShowColorPicker(bool Status)
	{
		if (Status)
		{
			OpenPopup(PopupType.ColorPicker);
		}
		else
		{
			ClosePopup(PopupType.ColorPicker);
		}
	}

	public void WaitForIAP(bool doWait)
	{
		// The simple theme skips the wait animation.
		if (!SettingsTheme.IsSimpleTheme)
		{
			WaitForIAPAnimator.SetBool("Waiting", doWait);
		}
	}

	public void WaitForIAPRestore(bool doWait)
	{
		if (!SettingsTheme.IsSimpleTheme)
		{
			WaitForIAPRestoreAnimator.SetBool("Waiting", doWait);
		}
	}

	public void DontAskReviewPopup()
	{
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.SetDontAsk, "Review", null, -9999);
		// The opt-out is persisted before the popup closes, and closing then also removes it from
		// the promo list.
		SetDontAsk(PopupType.Review);
		ClosePopup(PopupType.Review);
	}

	public void DontAskNoAdsPromoPopup()
	{
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.SetDontAsk, "NoAds", null, -9999);
		SetDontAsk(PopupType.NoAdsPromo);
		// Uses CloseAllPopups, so no canvas reset or quit check follows.
		CloseAllPopups();
	}

	public void DontAskFacebook()
	{
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.SetDontAsk, "Facebook", null, -9999);
		SetDontAsk(PopupType.FacebookShareApp);
		CloseAllPopups();
		// The index promo buttons are refreshed again after the popup closes.
		WindowManager.instance.SetIndexPromoButtons();
	}

	public void DoRate()
	{
		if (AllPromoScreens.ContainsKey(PopupType.Review))
		{
			// Setting DontAsk persists the opt-out and removes Review from the available list.
			AllPromoScreens[PopupType.Review].DontAsk = true;
		}
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.RateThisApp, null, null, -9999);
		// Counts rating taps across sessions.
		PlayerPrefs.SetInt("NumberRatingsDone", PlayerPrefs.GetInt("NumberRatingsDone") + 1);
		WindowManager.instance.OpenUrl(SettingsTheme.AppMarketUrl);
	}
}
