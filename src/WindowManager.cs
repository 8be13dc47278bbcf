/*
 * Drives the app's screen navigation and index-screen chrome. SwitchToPage resets and sets
 * Animator triggers and toggles GameObjects for five page names, and stores the current one in
 * activePage, which handleBackButton reads to decide what one back press does. Leaving the canvas
 * runs through CanvasToIndex, an optional save in BackAndSave, a promo popup and an interstitial;
 * CanvasToIndexPhase2 finishes the switch, and busyWithBackToIndex makes it act only during such a
 * return. SetIndexPromoButtons builds the index promo buttons from a remote comma list and fills
 * in defaults. The rest are helpers for drawing-tool toggles, line previews, store links and the
 * gallery button.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class WindowManager : MonoBehaviour
{
	/// <summary>
	/// Finds the scene's WindowManager on first access and caches it; FindObjectOfType yields null
	/// when none exists, so the search repeats on later accesses.
	/// </summary>
	public static WindowManager instance
	{
		get
		{
			if (WindowManager._instance == null)
			{
				WindowManager._instance = UnityEngine.Object.FindObjectOfType<WindowManager>();
			}
			return WindowManager._instance;
		}
	}

	public string ActivePage
	{
		get
		{
			return this.activePage;
		}
	}

	private void Awake()
	{
		// Rebuilds the index promo buttons whenever remote settings arrive; Start also builds them
		// once from the settings already present.
		RemoteSettings.OnRemoteSettingsRetrieved += this.SetIndexPromoButtons;
	}

	private void Start()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			this.shareButton.SetActive(false);
		}
		if (Application.platform == RuntimePlatform.OSXPlayer)
		{
			this.MoreAppsButton.SetActive(false);
		}
		this.SetIndexPromoButtons();
		if (!SettingsTheme.IsSimpleTheme)
		{
			this.setIndexBackgroundImage();
		}
		// When a popup closes, CanvasToIndexPhase2 runs; it does nothing unless a return from the
		// canvas is pending, so closing unrelated popups is harmless.
		PopupManager.instance.afterClosePopup += this.CanvasToIndexPhase2;
	}

	private void Update()
	{
		// In Unity the Android back button is reported as Escape, so both routes go through
		// handleBackButton.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.handleBackButton();
		}
	}

	public void SetDesignButtonOnIndex()
	{
		WriteLog.Write(" Set design button on index to: " + PersistiveSettings.UseDesignButtonOnIndex.ToString());
		this.designButton.SetActive(PersistiveSettings.UseDesignButtonOnIndex);
	}

	/// <summary>
	/// Clearing all three triggers first stops a trigger set earlier, and not yet consumed by the
	/// Animator, from firing after the new one. An unrecognised page name still resets the triggers
	/// and becomes activePage, but shows nothing.
	/// </summary>
	public void SwitchToPage(string page)
	{
		this.windowNavigation.ResetTrigger("trgShowCanvas");
		this.windowNavigation.ResetTrigger("trgShowColoringpages");
		this.windowNavigation.ResetTrigger("trgShowIndex");
		CanvasBackground.Instance.checkChangedScreenHieght();
		// With categories on, going to the index or the selection page first returns the coloring
		// page list to its category overview.
		if (PersistiveSettings.UseCategories && (page == "index" || page == "selectcoloringpage"))
		{
			InitColoringpageIndex.instance.GoToCategoryOverview();
		}
		// The old page is kept only for the simple-theme check below.
		string previousPage = this.activePage;
		this.activePage = page;
		if (page == "index")
		{
			this.ShowColoringCanvasBackground(false);
			DrawerMain.Instance.DrawingEnabled = false;
			this.windowNavigation.SetTrigger("trgShowIndex");
			Util.Logging.AnalyticsHandler.LogScreen("Index");
			// Returning from the mandala creator in the simple theme needs the home toggle
			// reselected, which the coroutine does a frame later.
			if (SettingsTheme.IsSimpleTheme && previousPage == "mandalacreator")
			{
				this.StartCoroutine(this.ActivateColorinpageHomeScreenForSimpleThemeAfterFrame());
				return;
			}
		}
		else
		{
			if (page == "selectcoloringpage")
			{
				this.ShowColoringCanvasBackground(false);
				this.containerClearColoringPages.SetActive(true);
				this.panelSavedDrawings.SetActive(false);
				this.windowNavigation.SetTrigger("trgShowColoringpages");
				Util.Logging.AnalyticsHandler.LogScreen("SelectNewColoring");
				Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.IndexButtons, "NewColoring", null, -9999);
				return;
			}
			if (page == "selectsaveddrawingpage")
			{
				this.ShowColoringCanvasBackground(false);
				this.containerClearColoringPages.SetActive(false);
				this.panelSavedDrawings.SetActive(true);
				this.windowNavigation.SetTrigger("trgShowColoringpages");
				Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.IndexButtons, "Gallery", null, -9999);
				Util.Logging.AnalyticsHandler.LogScreen("Gallery");
				return;
			}
			if (page == "canvas")
			{
				this.ShowColoringCanvasBackground(true);
				this.SetGuiForMandalaCreation(false);
				// Clearing the flag lets ShowStampScrollExample play its scroll hint again on
				// every canvas visit.
				this.StampScrollShown = false;
				this.ColoringGUICanvas.SetActive(true);
				this.windowNavigation.SetTrigger("trgShowCanvas");
				return;
			}
			if (page == "mandalacreator")
			{
				this.ShowColoringCanvasBackground(true);
				this.SetGuiForMandalaCreation(true);
				this.ColoringGUICanvas.SetActive(true);
				this.windowNavigation.SetTrigger("trgShowCanvas");
				// Unlike the other branches this one has no return, but nothing follows it.
				DrawerMain.Instance.ChangeDrawingModeToMandalaCreator(true);
			}
		}
	}

	/// <summary>
	/// Creator bars and helper lines are shown exactly when the coloring bars are hidden, and the
	/// reverse.
	/// </summary>
	public void SetGuiForMandalaCreation(bool MandalaCreationEnabled)
	{
		this.FunctionBarCreatorTools.SetActive(MandalaCreationEnabled);
		this.SelectBarCreatorTools.SetActive(MandalaCreationEnabled);
		this.FunctionBarColoringTools.SetActive(!MandalaCreationEnabled);
		this.SelectBarColoringTools.SetActive(!MandalaCreationEnabled);
		this.MandalaCreationHelperLines.SetActive(MandalaCreationEnabled);
	}

	public void ShowColoringCanvasBackground(bool PaintingCanvasEnabled)
	{
		this.ColoringCanvasBackground.SetActive(PaintingCanvasEnabled);
	}

	/// <summary>
	/// Coroutine: the first time, it jumps the stamp list to 0.13 of its horizontal range, waits
	/// 0.75 s, then gives it a velocity of 8000 so it glides as a hint. The flag keeps it from
	/// repeating until SwitchToPage("canvas") clears it.
	/// </summary>
	public IEnumerator ShowStampScrollExample()
	{
		if (!this.StampScrollShown)
		{
			this.StampScrollRect.normalizedPosition = new Vector2(0.13f, 0f);
			yield return new WaitForSeconds(0.75f);
			this.StampScrollRect.velocity = new Vector2(8000f, 0f);
			this.StampScrollShown = true;
		}
		yield break;
	}

	/// <summary>
	/// Same hint for the text list, starting from the far end. TextScrollShown is set only here in
	/// this class, so it plays once per component lifetime.
	/// </summary>
	public IEnumerator ShowTextScrollExample()
	{
		if (!this.TextScrollShown)
		{
			this.TextScrollRect.normalizedPosition = new Vector2(1f, 0f);
			yield return new WaitForSeconds(0.75f);
			this.TextScrollRect.velocity = new Vector2(8000f, 0f);
			this.TextScrollShown = true;
		}
		yield break;
	}

	public IEnumerator ActivateColorinpageHomeScreenForSimpleThemeAfterFrame()
	{
		// Yielding any object that is not a yield instruction waits one frame, so the toggles
		// change after the index trigger has been set.
		yield return 2;
		this.galleryButtonToggle.isOn = false;
		this.homeButtonToggle.isOn = true;
		yield break;
	}

	/// <summary>
	/// All five tool toggles are switched off before the named one is switched on; an unknown name
	/// leaves every tool off. The extend bar is shown or hidden either way.
	/// </summary>
	public void ActivateDrawingToolButton(string ActiveTool, bool boolShowExtendBar)
	{
		if (this.LineButton.GetComponent<Toggle>().isOn)
		{
			this.LineButton.GetComponent<Toggle>().isOn = false;
		}
		if (this.StampButton.GetComponent<Toggle>().isOn)
		{
			this.StampButton.GetComponent<Toggle>().isOn = false;
		}
		if (this.FillButton.GetComponent<Toggle>().isOn)
		{
			this.FillButton.GetComponent<Toggle>().isOn = false;
		}
		if (this.EraserButton.GetComponent<Toggle>().isOn)
		{
			this.EraserButton.GetComponent<Toggle>().isOn = false;
		}
		if (this.TextButton.GetComponent<Toggle>().isOn)
		{
			this.TextButton.GetComponent<Toggle>().isOn = false;
		}
		switch (ActiveTool)
		{
		case "Line":
			this.LineButton.GetComponent<Toggle>().isOn = true;
			break;
		case "Stamp":
			this.StampButton.GetComponent<Toggle>().isOn = true;
			break;
		case "Fill":
			this.FillButton.GetComponent<Toggle>().isOn = true;
			break;
		case "Eraser":
			this.EraserButton.GetComponent<Toggle>().isOn = true;
			break;
		case "Text":
			this.TextButton.GetComponent<Toggle>().isOn = true;
			break;
		}
		ShowExtendBar.Instance.SetShown(boolShowExtendBar);
	}

	/// <summary>
	/// A cascade in which the first matching case wins: interstitial, open popup, canvas extend
	/// bar, stamp edit mode, canvas, selection pages, mandala creator, open category, index. On the
	/// index, the first press offers the app-close promo and the second press quits.
	/// </summary>
	public void handleBackButton()
	{
		if (AdvertisingManager.Instance.BusyWithInterstitial)
		{
			AdvertisingManager.Instance.HandleBackButton();
			return;
		}
		if (PopupScreen.CurrentlyOpenPopup != PopupType.none)
		{
			// Only a popup that is still open after an earlier back press on the index quits the
			// app.
			if (this.activePage == "index" && this.CloseByBackButtonTried)
			{
				Application.Quit();
			}
			PopupManager.instance.CloseAllPopups();
			return;
		}
		if (this.activePage == "canvas" && ShowExtendBar.Instance.IsShown)
		{
			ShowExtendBar.Instance.SetShown(false);
			return;
		}
		if (this.activePage == "canvas")
		{
			if (StampManager.Instance.IsStampInEditMode)
			{
				StampManager.Instance.DeactivateStampEditMode(false);
				return;
			}
			this.CanvasToIndex();
			// activePage becomes "index" at once, although the actual page switch may wait for a
			// save, popup or interstitial.
			this.activePage = "index";
			return;
		}
		else
		{
			// The coloring page selection goes back to the index only when no category is open; an
			// open category is handled further down by returning to the overview.
			if (this.activePage == "selectsaveddrawingpage" || (this.activePage == "selectcoloringpage" && !InitColoringpageIndex.instance.IsCategoryOpen))
			{
				this.SwitchToPage("index");
				this.activePage = "index";
				return;
			}
			if (this.activePage == "mandalacreator")
			{
				MandalaCreator.Instance.handleHomeButtonWhenCreating();
				return;
			}
			if (InitColoringpageIndex.instance.IsCategoryOpen)
			{
				InitColoringpageIndex.instance.GoToCategoryOverview();
				return;
			}
			if (this.activePage == "index")
			{
				if (this.CloseByBackButtonTried)
				{
					Application.Quit();
				}
				PopupManager.instance.handlePromoPopupMoment(PromoMoment.AppClose);
				if (PopupScreen.CurrentlyOpenPopup == PopupType.none)
				{
					Application.Quit();
					return;
				}
				this.CloseByBackButtonTried = true;
			}
			return;
		}
	}

	/// <summary>
	/// Disables drawing and marks the return as pending, then either saves first in BackAndSave or
	/// shows the back-to-canvas promo. With no popup and interstitials not set to appear before
	/// pages, an interstitial is shown and its close event calls Phase2. With that remote flag set,
	/// AdvertisingManager.AfterInterstitialClosed is called. If a promo popup opened, its close
	/// calls Phase2 through the Start subscription.
	/// </summary>
	public void CanvasToIndex()
	{
		Debug.Log("CanvasToIndex");
		// Subscribing here is undone by CanvasToIndexPhase2, which removes itself from this event.
		AdvertisingManager.Instance.OnInterstitialClosed += this.CanvasToIndexPhase2;
		DrawerMain.Instance.DrawingEnabled = false;
		this.busyWithBackToIndex = true;
		if (DrawerMain.Instance.BoolSaveNecessary || Coloring.Instance.CurrentType == ColoringPageTypes.CleanCreatedMandala)
		{
			this.StartCoroutine(this.BackAndSave());
			return;
		}
		if (!DrawerMain.Instance.BoolSaveNecessary)
		{
			PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
			if (PopupScreen.CurrentlyOpenPopup == PopupType.none && !RemoteSettings.Settings.show_interstitials_before_coloringpage)
			{
				AdvertisingManager.Instance.ShowInterstitial();
				return;
			}
			if (RemoteSettings.Settings.show_interstitials_before_coloringpage)
			{
				AdvertisingManager.Instance.AfterInterstitialClosed();
				return;
			}
		}
		else
		{
			this.SwitchToPage("index");
			PopupManager.instance.ShowWait(false);
			this.busyWithBackToIndex = false;
		}
	}

	/// <summary>
	/// Shows the wait indicator and yields a frame so it can appear before the save. The save
	/// condition is checked again after the yield, then the same promo and interstitial choice as
	/// CanvasToIndex follows.
	/// </summary>
	private IEnumerator BackAndSave()
	{
		Debug.Log("BackAndSave");
		PopupManager.instance.ShowWait(true);
		yield return null;
		if (DrawerMain.Instance.BoolSaveNecessary || Coloring.Instance.CurrentType == ColoringPageTypes.CleanCreatedMandala)
		{
			SaveLoad.Instance.SaveTotalDrawing();
		}
		yield return null;
		PopupManager.instance.handlePromoPopupMoment(PromoMoment.BackToCanvas);
		if (PopupScreen.CurrentlyOpenPopup == PopupType.none && !RemoteSettings.Settings.show_interstitials_before_coloringpage)
		{
			AdvertisingManager.Instance.ShowInterstitial();
		}
		else
		{
			PopupManager.instance.ShowWait(false);
			// Only with no popup open and the remote flag set is the switch finished here; an open
			// popup finishes it through afterClosePopup.
			if (PopupScreen.CurrentlyOpenPopup == PopupType.none && RemoteSettings.Settings.show_interstitials_before_coloringpage)
			{
				this.busyWithBackToIndex = true;
				this.CanvasToIndexPhase2();
			}
		}
		yield break;
	}

	/// <summary>
	/// Final step of leaving the canvas: it switches to the index, hides the wait indicator and
	/// clears the pending flag, but only while a return is pending.
	/// </summary>
	public void CanvasToIndexPhase2()
	{
		AdvertisingManager.Instance.OnInterstitialClosed -= WindowManager.instance.CanvasToIndexPhase2;
		if (this.busyWithBackToIndex)
		{
			this.SwitchToPage("index");
			PopupManager.instance.ShowWait(false);
			this.busyWithBackToIndex = false;
		}
		this.busyWithBackToIndex = false;
	}

	/// <summary>
	/// Coroutine that clears the drawing one frame after it is started.
	/// </summary>
	public IEnumerator ClearCanvasOnNextFrame()
	{
		yield return null;
		DrawerMain.Instance.ClearCanvas();
		yield break;
	}

	private void setIndexBackgroundImage()
	{
		// Resources.Load returns null when nothing is at the path, which would leave the image
		// without a sprite.
		this.indexBackgroundImage.sprite = Resources.Load<Sprite>("IndexImage/background-wide-clean-large");
	}

	/// <summary>
	/// Hides every promo button, then works out which ones are allowed. Names in the remote list
	/// are trimmed and lowercased, and each match that is allowed is shown and counted. A name
	/// listed twice is counted twice although it shows one button. If fewer than two were counted,
	/// defaults are added in this order: review, no-ads, more apps, Facebook share, Facebook page.
	/// The Facebook defaults are added only while neither Facebook button is visible.
	/// </summary>
	public void SetIndexPromoButtons()
	{
		int buttonCount = 0;
		bool hideReview = false;
		bool hideNoAds = false;
		bool hideFacebookShare = false;
		this.NoAdsButton.SetActive(false);
		this.ReviewButton.SetActive(false);
		this.MoreAppsButton.SetActive(false);
		this.FacebookShareAppButton.SetActive(false);
		this.FacebookOpenPageButton.SetActive(false);
		if (!SettingsTheme.IsSimpleTheme)
		{
			this.EbookIndexButton.SetActive(false);
		}
		if (!AdvertisingManager.Instance.ShowAds)
		{
			hideNoAds = true;
		}
		// Review is hidden only on iPhone, when device memory in MB or screen height falls below
		// the remote minimums.
		if (Application.platform == RuntimePlatform.IPhonePlayer && (SystemInfo.systemMemorySize < RemoteSettings.Settings.min_memory_for_review || Screen.height < RemoteSettings.Settings.min_screenheight_for_review))
		{
			hideReview = true;
		}
		// Facebook share needs the Facebook app, memory at least the review minimum, and an
		// available share promo, on any platform.
		if (!SocialManager.instance.FacebookInstalled || SystemInfo.systemMemorySize < RemoteSettings.Settings.min_memory_for_review || !PopupManager.instance.IsPromoAvailable(PopupType.FacebookShareApp))
		{
			hideFacebookShare = true;
		}
		// An empty list splits into one empty name, which matches nothing, so only the defaults
		// below apply. For example, with ads shown and review allowed, the result is review and
		// no-ads.
		string[] buttonNames = RemoteSettings.Settings.buttons_on_index.Split(new char[]
		{
			','
		});
		foreach (string buttonName in buttonNames)
		{
			if (buttonName.ToLower().Trim() == "ebook" && Ebook.Instance.EbookAvailableForPurchase && !SettingsTheme.IsSimpleTheme)
			{
				this.EbookIndexButton.SetActive(true);
				buttonCount++;
			}
			if (buttonName.ToLower().Trim() == "facebookappshare" && !hideFacebookShare)
			{
				this.FacebookShareAppButton.SetActive(true);
				buttonCount++;
			}
			// The Facebook page button has no eligibility check; being listed is enough.
			if (buttonName.ToLower().Trim() == "facebookpage")
			{
				this.FacebookOpenPageButton.SetActive(true);
				buttonCount++;
			}
			if (buttonName.ToLower().Trim() == "review" && !hideReview)
			{
				this.ReviewButton.SetActive(true);
				buttonCount++;
			}
			if (buttonName.ToLower().Trim() == "iap" && !hideNoAds)
			{
				this.NoAdsButton.SetActive(true);
				buttonCount++;
			}
			if (buttonName.ToLower().Trim() == "moreapps" && Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXPlayer)
			{
				this.MoreAppsButton.SetActive(true);
				buttonCount++;
			}
		}
		// For example, with the list "facebookpage", the loop counts 1, review brings it to 2, and
		// the rest are skipped.
		if (buttonCount < 2 && !hideReview && !this.ReviewButton.activeSelf)
		{
			this.ReviewButton.SetActive(true);
			buttonCount++;
		}
		if (buttonCount < 2 && !hideNoAds && !this.NoAdsButton.activeSelf)
		{
			this.NoAdsButton.SetActive(true);
			buttonCount++;
		}
		if (buttonCount < 2 && !this.MoreAppsButton.activeSelf && Application.internetReachability != NetworkReachability.NotReachable && Application.platform != RuntimePlatform.OSXPlayer)
		{
			this.MoreAppsButton.SetActive(true);
			buttonCount++;
		}
		if (buttonCount < 2 && !hideFacebookShare && !this.FacebookShareAppButton.activeSelf && !this.FacebookOpenPageButton.activeSelf)
		{
			this.FacebookShareAppButton.SetActive(true);
			buttonCount++;
		}
		if (buttonCount < 2 && !this.FacebookShareAppButton.activeSelf && !this.FacebookOpenPageButton.activeSelf)
		{
			this.FacebookOpenPageButton.SetActive(true);
			buttonCount++;
		}
	}

	/// <summary>
	/// Puts the sprite on every preview image slot; empty slots are skipped.
	/// </summary>
	public void SetLineTextures(Sprite tex)
	{
		foreach (Image image in this.GuiLineTextures)
		{
			if (image != null)
			{
				image.sprite = tex;
			}
		}
	}

	/// <summary>
	/// Float division maps a percentage to a scale, for example 50 to 0.5 on x and y, then passes
	/// the same value to the line drawer.
	/// </summary>
	public void SetLineSizePercentage(int percentage)
	{
		foreach (Image image in this.GuiLineTextures)
		{
			if (image != null)
			{
				image.gameObject.transform.localScale = new Vector3(percentage / 100f, percentage / 100f, 1f);
			}
		}
		this.lineDrawer.LineThicknessRelativePercentage = percentage;
	}

	/// <summary>
	/// With white selected, each listed background is tinted to 0.7 grey; otherwise it returns to
	/// white.
	/// </summary>
	public void SetButtonbackgroundsOnWhiteColor(bool boolWhiteselected)
	{
		Color color = new Color(0.7f, 0.7f, 0.7f);
		foreach (Image image in this.BackgroundsWhiteColorOverride)
		{
			if (image != null)
			{
				if (boolWhiteselected)
				{
					image.color = color;
				}
				else
				{
					image.color = Color.white;
				}
			}
		}
	}

	/// <summary>
	/// Besides closing managed popups, four popup objects are deactivated directly.
	/// </summary>
	public void OpenUrl(string URL)
	{
		Application.OpenURL(URL);
		PopupManager.instance.CloseAllPopups();
		this.popupReview.SetActive(false);
		this.popupRevieClean.SetActive(false);
		this.popupSpecificApp.SetActive(false);
		this.popupOtherApps.SetActive(false);
	}

	public void OpenAppStore(string packageName)
	{
		Application.OpenURL("market://details?id=" + packageName + "&referrer=utm_source%3DMoreAppsPopup_" + SettingsTheme.PackageName);
		PopupManager.instance.CloseAllPopups();
		this.popupReview.SetActive(false);
		this.popupRevieClean.SetActive(false);
		this.popupSpecificApp.SetActive(false);
		this.popupOtherApps.SetActive(false);
	}

	public void ShareApp()
	{
		// The share message and app URL are joined with no separator between them.
		Sharing.ShareTextOnAndroidWithMethod(SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl, sharingMethods.General);
	}

	/// <summary>
	/// Does nothing when the state is unchanged; the cached state starts as true. The full theme
	/// swaps between the localised btn-gallery and btn-gallery-grey sprites by name and enables the
	/// Button. The simple theme fades the image to alpha 0.3, selects home when disabling, and
	/// toggles the Toggle and its selected marker.
	/// </summary>
	public void MakeGalleryButtonActive(bool isActive)
	{
		if (isActive != this.isGalleryButtonActive)
		{
			this.isGalleryButtonActive = isActive;
			if (!SettingsTheme.IsSimpleTheme)
			{
				foreach (UnityEngine.Object obj in SettingsLocale.instance.LocalizedSprites)
				{
					// An exact type check, so only objects whose runtime type is Sprite itself are
					// considered.
					if (obj.GetType() == typeof(Sprite))
					{
						Sprite sprite = obj as Sprite;
						if ((isActive && sprite.name == "btn-gallery") || (!isActive && sprite.name == "btn-gallery-grey"))
						{
							this.galleryButton.GetComponent<Image>().sprite = sprite;
						}
					}
				}
				this.galleryButton.GetComponent<Button>().enabled = isActive;
				return;
			}
			if (!isActive)
			{
				this.galleryButton.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.3f);
				this.homeButtonToggle.isOn = true;
			}
			else
			{
				this.galleryButton.GetComponent<Image>().color = Color.white;
			}
			if (this.galleryButton.GetComponent<Toggle>().enabled != isActive)
			{
				this.galleryButton.GetComponent<Toggle>().enabled = isActive;
			}
			this.galleryButtonSelected.SetActive(isActive);
		}
	}

	private static WindowManager _instance;

	public Animator windowNavigation;

	[SerializeField]
	private GameObject shareButton;

	[SerializeField]
	private GameObject indexScreen;

	[SerializeField]
	private GameObject galleryButton;

	[SerializeField]
	private GameObject galleryButtonSelected;

	[SerializeField]
	private GameObject designButton;

	[SerializeField]
	private GameObject ColoringCanvasBackground;

	[SerializeField]
	private GameObject WasteBasketBackground;

	[SerializeField]
	private GameObject ColoringGUICanvas;

	[SerializeField]
	private GameObject containerClearColoringPages;

	[SerializeField]
	private GameObject panelSavedDrawings;

	[SerializeField]
	private GameObject sliderSavedDrawings;

	[SerializeField]
	private Coloring coloringPage;

	/// <summary>
	/// True from the start of a canvas-to-index return until CanvasToIndexPhase2 completes it.
	/// </summary>
	private bool busyWithBackToIndex;

	/// <summary>
	/// Set after a back press on the index has opened a popup; nothing in this class clears it.
	/// </summary>
	private bool CloseByBackButtonTried;

	[SerializeField]
	private GameObject LineButton;

	[SerializeField]
	private GameObject FillButton;

	[SerializeField]
	private GameObject StampButton;

	[SerializeField]
	private GameObject EraserButton;

	[SerializeField]
	private GameObject TextButton;

	[SerializeField]
	private GameObject FunctionBarCreatorTools;

	[SerializeField]
	private GameObject FunctionBarColoringTools;

	[SerializeField]
	private GameObject SelectBarCreatorTools;

	[SerializeField]
	private GameObject SelectBarColoringTools;

	[SerializeField]
	private GameObject MandalaCreationHelperLines;

	[SerializeField]
	private ShowExtendBar showExtendBar;

	[SerializeField]
	private ScrollRect StampScrollRect;

	private bool StampScrollShown;

	[SerializeField]
	private ScrollRect TextScrollRect;

	private bool TextScrollShown;

	[SerializeField]
	private Image[] GuiLineTextures = new Image[5];

	[SerializeField]
	private LineDrawer lineDrawer;

	/// <summary>
	/// SwitchToPage handles "index", "selectcoloringpage", "selectsaveddrawingpage", "canvas" and
	/// "mandalacreator".
	/// </summary>
	public string activePage = "index";

	[SerializeField]
	private Image[] BackgroundsWhiteColorOverride = new Image[12];

	public float verspringingScrollrectBijVerwijderingRainbow;

	[SerializeField]
	private GameObject MoreAppsButton;

	[SerializeField]
	private GameObject ReviewButton;

	[SerializeField]
	private GameObject FacebookShareAppButton;

	[SerializeField]
	private GameObject NoAdsButton;

	[SerializeField]
	private GameObject FacebookOpenPageButton;

	[SerializeField]
	private GameObject EbookIndexButton;

	[SerializeField]
	private GameObject popupReview;

	[SerializeField]
	private GameObject popupRevieClean;

	[SerializeField]
	private GameObject popupSpecificApp;

	[SerializeField]
	private GameObject popupOtherApps;

	[SerializeField]
	private Image indexBackgroundImage;

	[SerializeField]
	private Toggle homeButtonToggle;

	[SerializeField]
	private Toggle galleryButtonToggle;

	private bool isGalleryButtonActive = true;
}
