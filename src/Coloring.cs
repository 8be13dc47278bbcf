/*
 * Loads a page onto the drawing canvas and builds the flood-fill mask the fill tool reads. A
 * thumbnail click goes through loadKleurplaatFromImage to ProcessLoadKleurplaatFromImage, which
 * picks one of three paths from the thumbnail's flags and starts loadKleurplaat. That coroutine
 * scales and places the page sprite. ScanForFloodfill then captures the clean texture and may wait
 * for an interstitial ad, and ProcessScanForFloodFillPhase2 turns its pixels into boolReadingColor
 * and switches on the fill tool. Blank, mystery and mandala-creator canvases have their own entry
 * methods; all paths share name, currentType, the two busy flags and the sprite renderers, and
 * spread their steps over several frames with yields.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using System;
using UnityEngine.UI;

public class Coloring : Singleton<Coloring> {			
	[SerializeField] GameObject loadedDrawingGameObject;
	[SerializeField] private Camera mainCam;

	public FillDrawer fillDrawer;

	[SerializeField] private SpriteRenderer kleurplaatRenderer;
	[SerializeField] private Image imageColoringPage;
	
	public  string currentKleurplaat;

	/// <summary>
	/// Pixel colours of the clean canvas texture; handleCanvasSizeChange allocates it, and
	/// ProcessScanForFloodFillPhase2 replaces it wholesale with the result of GetPixels32.
	/// </summary>
	private Color32[] readingColors;
	/// <summary>
	/// Flood-fill mask with one entry per canvas pixel in row order from the bottom row: true marks
	/// a line or canvas-edge pixel, false a fillable one.
	/// </summary>
	public bool[] boolReadingColor;

	private bool busyLoadingColoringPage = false;
	private bool busyImportingColoringPage = false;

	/// <summary>
	/// True while either the outer thumbnail load or the inner loadKleurplaat coroutine is still
	/// running; loadKleurplaatFromImage ignores new requests until both flags are down.
	/// </summary>
	public bool BusyLoadingColoringPage {
		get { return busyLoadingColoringPage || busyImportingColoringPage; }
	}

	System.Random random = new System.Random();

	//Action to do after the canvas has been cleared
	private delegate void AfterClearDelegate();
	/// <summary>
	/// Run once by ProcessClearDelegate and then dropped, so a second call does nothing until the
	/// action is set again.
	/// </summary>
	private AfterClearDelegate afterClearDelegate = null;

	private GameObject srcObject = null;

	[SerializeField] private string name;
	public string Name {
		get { return name; }
		set { name = value; }
	}

	[SerializeField] private GameObject currentThumbnailObject = null;
	public GameObject CurrentThumbnailObject {
		get { return currentThumbnailObject; }
		set { currentThumbnailObject = value; }
	}

	[SerializeField] private ColoringPageTypes currentType = ColoringPageTypes.CleanColoringPage;
	public ColoringPageTypes CurrentType {
		get { return currentType; }
		set { currentType = value; }
	}

	public InitColoringpageIndex initColoringPageIndex;
	public SpriteRenderer kleurplaatOffset1;
	public SpriteRenderer kleurplaatOffset2;

	[SerializeField] private SpriteSwap mysteryButtonSpriteSwap;

	/// <summary>
	/// Must run after any change of screen width or canvas height and before the next scan, because
	/// phase 2 writes one mask entry per pixel of the clean texture. Example: width 1080 and canvas
	/// height 1600 give 1,728,000 entries.
	/// </summary>
	public void handleCanvasSizeChange() {
		boolReadingColor = new bool[Screen.width * CanvasBackground.Instance.CanvasHeight];
		readingColors = new Color32[CanvasBackground.Instance.CanvasHeight * Screen.width];
	}

	public void ProcessClearDelegate() {
		if (afterClearDelegate != null)
			afterClearDelegate();
		afterClearDelegate = null;
	}

	public void ResetClearDelegate() {
		afterClearDelegate = null;
	}

	private ColoringPageThumbnail activeColoringpageThumbnail;

	/// <summary>
	/// Returns at once while a load is busy, so repeated taps on thumbnails don't start overlapping
	/// loads.
	/// </summary>
	public void loadKleurplaatFromImage(ColoringPageThumbnail KleurplaatTumbnail) {
		if (BusyLoadingColoringPage)
			return;
		Debug.Log("Loading... " + KleurplaatTumbnail.ColoringPageName);

		Debug.Log("LoadKleurplaatFromImage...");
		WindowManager.instance.ShowColoringCanvasBackground(true);
		StartCoroutine(ProcessLoadKleurplaatFromImage(KleurplaatTumbnail));
	}
	public IEnumerator ProcessLoadKleurplaatFromImage(ColoringPageThumbnail KleurplaatTumbnail) {

		Debug.Log("loadKleurplaatFromImage");
		// Set before the first yield, so BusyLoadingColoringPage is already true when
		// loadKleurplaatFromImage returns.
		busyLoadingColoringPage = true;		
		bool StartNewPainting = false;
		activeColoringpageThumbnail = KleurplaatTumbnail;
		KleurplaatTumbnail.ShowClick();

		// Each yield gives the click feedback and the canvas clear a frame to appear before the
		// next step runs.
		yield return 0;

		CanvasBackground.Instance.checkChangedScreenHieght();
		DrawerMain.Instance.ClearCanvas();
		kleurplaatOffset1.gameObject.SetActive(false);
		kleurplaatOffset2.gameObject.SetActive(false);

		yield return 0;

		currentThumbnailObject = KleurplaatTumbnail.gameObject;
		name = KleurplaatTumbnail.ColoringPageName;

		// Saved coloring page: the page image is reloaded, and the saved drawing and colour
		// history go back on top of it.
		if (KleurplaatTumbnail.IsColoringPage && KleurplaatTumbnail.IsSavedDrawing) {
			WindowManager.instance.SwitchToPage("canvas");
			yield return 0;

			if (KleurplaatTumbnail.IsCreatedMandala) {
				currentType = ColoringPageTypes.ColoredLoadedMandala;
			} else {
				currentType = ColoringPageTypes.LoadedColoringPage;
			}
			// Not awaited: loadKleurplaat runs up to its first yield straight away, raising
			// busyImportingColoringPage, then continues alongside the rest of this method.
			StartCoroutine(loadKleurplaat(name, KleurplaatTumbnail.IsMysteryColoringPage, true, KleurplaatTumbnail.IsCreatedMandala));

			DrawerMain.Instance.BoolCanvasClear = false;

			DrawerMain.Instance.BoolSaveNecessary = false;


			MainColorBarController.Instance.LoadColorHystory(name);
		} else if (!KleurplaatTumbnail.IsColoringPage && KleurplaatTumbnail.IsSavedDrawing) {
			WindowManager.instance.SwitchToPage("canvas");
			yield return 0;

			currentType = ColoringPageTypes.LoadedClearPage;
			kleurplaatRenderer.sprite = null;
			DrawerMain.Instance.SetFloodfillEnabled(false);
			DrawerMain.Instance.DrawingEnabled = true;

			SaveLoad.Instance.DrawDrawingOnCanvas(name);
			DrawerMain.Instance.DrawingEnabled = true;
			DrawerMain.Instance.SetFloodfillEnabled(false);

			WindowManager.instance.ActivateDrawingToolButton("Line", false);
			MainColorBarController.Instance.ResetColorBar();

			DrawerMain.Instance.BoolCanvasClear = false;
			DrawerMain.Instance.BoolSaveNecessary = false;

			MainColorBarController.Instance.ShowColorScrollExample();
			loadedDrawingGameObject.SetActive(true);
			KleurplaatTumbnail.ResetClick();
		} else {
			StartNewPainting = true;
			WindowManager.instance.SwitchToPage("canvas");
			yield return 0;

			loadedDrawingGameObject.SetActive(false);
			if (KleurplaatTumbnail.IsCreatedMandala)
				currentType = ColoringPageTypes.CleanLoadedMandala;
			else
				currentType = ColoringPageTypes.CleanColoringPage;
			StartCoroutine(loadKleurplaat(name, false, false, KleurplaatTumbnail.IsCreatedMandala));
			DrawerMain.Instance.BoolCanvasClear = true;
			DrawerMain.Instance.BoolSaveNecessary = false;
		}

		// Runs right after the coroutines start, so the analytics record the type and name chosen
		// above, not the outcome of the finished load.
		Util.Logging.AnalyticsHandler.ResetUserColoringActions(name, currentType.ToString(), Time.realtimeSinceStartup);
		Util.Logging.AnalyticsHandler.CurrentUserColoringInformation.NewPainting = StartNewPainting;
		Util.Logging.AnalyticsHandler.StartedPaintingNewColoringPage(currentType.ToString(), name);
		busyLoadingColoringPage = false;
	}

	/// <summary>
	/// Strips a trailing date-time stamp by length. Example: 'page_01_02_03_04_05_06' matches the
	/// first pattern and loses its last 18 characters, leaving 'page'; a six-pair stamp without the
	/// leading underscore loses 17, and a five-pair stamp loses 14. The patterns are not anchored,
	/// so the cut assumes the matched stamp ends the name; a name with no match comes back
	/// unchanged.
	/// </summary>
	private string removeTimestampFromFilename(string filename) {
		if (Regex.IsMatch(filename, @"_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]")) {
			filename = filename.Substring(0, filename.Length - 18);
		}else if (Regex.IsMatch(filename, @"[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]")) {
			filename = filename.Substring(0, filename.Length - 17);
		} else if (Regex.IsMatch(filename, @"[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]_[0-9][0-9]")) {
			filename = filename.Substring(0, filename.Length - 14);
		}
		return filename;
	}

	/// <summary>
	/// Scales and places the page sprite, builds the flood-fill mask and, for saved drawings, puts
	/// the saved strokes back; busyImportingColoringPage stays up from its first line to its last.
	/// </summary>
	private IEnumerator loadKleurplaat(string naam, bool doMystery, bool doLoadSavedDrawing, bool isCreatedMandala) {
		Debug.Log("LoadKleurplaat");
		busyImportingColoringPage = true;

		Dbug.TimerInit("Loadkleurplaat 1");
		
		Dbug.CurrentTimerStatus("1");
		ZoomContainer.Instance.ResetZoom();
		Dbug.CurrentTimerStatus("2");

		yield return 1;
		DrawerMain.Instance.DrawingEnabled = false;

		// Starts black; only the mystery path further down switches it to white.
		kleurplaatRenderer.color = Color.black;

		Texture2D textureOfLoadedColoringPage;
		float imageResizeFactor;
		if (isCreatedMandala) {
			// The stamp is stripped from the saved name, the first 14 characters are dropped and
			// 'createdMandala' is put in front to find the mandala image on disk.
			if (doLoadSavedDrawing) {
				String filenameCreatedMandala = removeTimestampFromFilename(naam);
				textureOfLoadedColoringPage = SaveLoad.Instance.GetTextureFromDisk("createdMandala" + filenameCreatedMandala.Substring(14) + ".png");
			} else {
				textureOfLoadedColoringPage = SaveLoad.Instance.GetTextureFromDisk(naam + ".png");
			}
			// Created mandalas are drawn at 1:1, with no fit to the screen.
			imageResizeFactor = 1f;
		} else {
			textureOfLoadedColoringPage = GetTextureOfDeliveredColoringPage(naam, doMystery, doLoadSavedDrawing);
			// Fits the page inside the canvas with a 10% margin by taking the smaller of the
			// height ratio and the width ratio.
			imageResizeFactor = Mathf.Min(CanvasBackground.Instance.CanvasHeight / (float)textureOfLoadedColoringPage.height, Screen.width / (float)textureOfLoadedColoringPage.width) * 0.9f;
		}

		Dbug.CurrentTimerStatus("3");
	
		// Adjusts the factor so the scaled height is a whole number of pixels. Example: a 1024x700
		// page on a 1080-wide screen with canvas height 1600 gives 0.9492 and a height of 664.45;
		// that floors to 664, so the factor becomes 664/700 = 0.9486.
		float targetHeight = textureOfLoadedColoringPage.height * imageResizeFactor;
		float goodRatio = Mathf.FloorToInt(targetHeight);
		imageResizeFactor /= (targetHeight / goodRatio);

		// Centres the page: in the example above, X is (1080 - 971.3) / 2, rounded to 54, and Y is
		// (1600 - 664) / 2 = 468.
		int XCropOffset = Mathf.RoundToInt((Screen.width - textureOfLoadedColoringPage.width*imageResizeFactor) / 2);
		int YCropOffset = Mathf.RoundToInt((CanvasBackground.Instance.CanvasHeight - textureOfLoadedColoringPage.height * imageResizeFactor) / 2);
		// Destroys the previous sprite before a new one replaces it on the renderer.
		UnityEngine.Object.Destroy(kleurplaatRenderer.sprite);

		Dbug.CurrentTimerStatus("4");
		// The pivot sits at the bottom-left corner and pixels-per-unit is 1 / factor, so each
		// texture pixel covers factor world units and the crop offsets above are in screen pixels.
		kleurplaatRenderer.sprite = Sprite.Create(textureOfLoadedColoringPage, new Rect(0, 0, textureOfLoadedColoringPage.width, textureOfLoadedColoringPage.height), new Vector2(0, 0), 1 / imageResizeFactor);
		Dbug.CurrentTimerStatus("5");
		// Subtracts the zoom container's own offset so the sprite lands at the crop offset inside
		// the container's space.
		kleurplaatRenderer.transform.localPosition = new Vector3(XCropOffset - ZoomContainer.Instance.transform.localPosition.x, YCropOffset - ZoomContainer.Instance.transform.localPosition.y, 0);
		// On medium screen heights, two copies of the same sprite are shown slightly shifted. For
		// non-mystery pages the block after the scan moves them again, and for mystery pages they
		// end up hidden.
		if (Screen.height < 1200 && Screen.height > SettingsTheme.smallScreenHeight) {

			if (doMystery) {
				kleurplaatOffset1.transform.localPosition = new Vector3(0.15f, 0.15f, 0.1f);
				kleurplaatOffset2.transform.localPosition = new Vector3(-0.15f, 0.15f, 0.1f);
			} else {
				kleurplaatOffset1.transform.localPosition = new Vector3(0.08f, 0f, 0f);
				kleurplaatOffset2.transform.localPosition = new Vector3(0f, -0.08f, 0f);
			}

			kleurplaatOffset1.sprite = kleurplaatRenderer.sprite;
			kleurplaatOffset2.sprite = kleurplaatRenderer.sprite;
			kleurplaatOffset1.gameObject.SetActive(true);
			kleurplaatOffset2.gameObject.SetActive(true);
		}
		
		Dbug.CurrentTimerStatus("6");

		ScanForFloodfill();
		if (!doMystery) {
			if (Screen.height > SettingsTheme.smallScreenHeight) {
				kleurplaatOffset1.transform.localPosition = new Vector3(0.4f, 0.4f, 0f);
				kleurplaatOffset2.transform.localPosition = new Vector3(-0.4f, 0.4f, 0f);
				kleurplaatOffset1.sprite = kleurplaatRenderer.sprite;
				kleurplaatOffset1.gameObject.SetActive(true);
				kleurplaatOffset2.sprite = kleurplaatRenderer.sprite;
				kleurplaatOffset2.gameObject.SetActive(true);
			} else {
				kleurplaatOffset1.transform.localPosition = new Vector3(0.3f, 0.3f, 0f);
				kleurplaatOffset1.sprite = kleurplaatRenderer.sprite;
				kleurplaatOffset1.gameObject.SetActive(true);
			}
		}

		// Mystery pages hide both copies and switch the renderer to white once the scan has been
		// started.
		if (doMystery) {
			kleurplaatOffset1.gameObject.SetActive(false);
			kleurplaatOffset2.gameObject.SetActive(false);
			doMystery = false;
			kleurplaatRenderer.color = Color.white;
			PopupManager.instance.CloseAllPopups();
		}
		
		textureOfLoadedColoringPage.filterMode = FilterMode.Bilinear;
		textureOfLoadedColoringPage.wrapMode = TextureWrapMode.Clamp;
		
		// Saved strokes go back on the canvas, and the colour history is loaded only after a
		// yield.
		if (doLoadSavedDrawing) {
			SaveLoad.Instance.DrawDrawingOnCanvas(naam);
			loadedDrawingGameObject.SetActive(true);
			yield return 2;
			MainColorBarController.Instance.LoadColorHystory(naam);

		}

		// Unity's bool check on the thumbnail also skips one that was destroyed after the load
		// began.
		if (activeColoringpageThumbnail) {
			activeColoringpageThumbnail.ResetClick();
		}
		busyImportingColoringPage = false;
	}

	/// <summary>
	/// Loads a bundled page image. The subfolder depends on screen height, and the current folder
	/// is tried before the deprecated one. If neither has the file, a blank 1x1 RGBA texture comes
	/// back, so callers always receive a texture.
	/// </summary>
	private Texture2D GetTextureOfDeliveredColoringPage(string filenameColoringPage, bool doMystery, bool doLoadSavedDrawing) {
		string ResourcesColoringPagesFolder = "ColoringPages";
		string ResourcesOldColoringPagesFolder = "DeprecatedColoringPages";
		string subFolder;

		// Saved mystery drawings carry an 8-character prefix that is dropped before the stamp is
		// removed.
		if (doMystery && doLoadSavedDrawing) {
			filenameColoringPage = filenameColoringPage.Substring(8, filenameColoringPage.Length - 8);
		}
		filenameColoringPage = removeTimestampFromFilename(filenameColoringPage);
		if (Screen.height < SettingsTheme.smallScreenHeight)
			subFolder = "/480/";
		else subFolder = "/1024/";

		TextAsset dataAsset = Resources.Load(ResourcesColoringPagesFolder + subFolder + filenameColoringPage) as TextAsset;
		if (dataAsset == null) {
			//the requested file might be an old format string
			dataAsset = Resources.Load(ResourcesOldColoringPagesFolder + subFolder + filenameColoringPage) as TextAsset;
		}
		Texture2D result = new Texture2D(1, 1, TextureFormat.RGBA32, false);
		if (dataAsset == null) {
			//the file could not be found in the old or new format
			return result;
		}

		result.filterMode = FilterMode.Point;

		// LoadImage resizes the 1x1 texture to the size of the image it decodes.
		result.LoadImage(dataAsset.bytes);
		return result;
	}

	/// <summary>
	/// Captures the clean canvas texture, then runs phase 2 either at once or, when remote settings
	/// ask for an interstitial, when the ad is closed.
	/// </summary>
	private void ScanForFloodfill() {
		Dbug.TimerInit("Scan Floodfill 1");

		Dbug.CurrentTimerStatus("1");

		SaveLoad.Instance.fetchTextureClean();
		
		Dbug.CurrentTimerStatus("2");
		if (RemoteSettings.Settings.show_interstitials_before_coloringpage) {
			AdvertisingManager.Instance.OnInterstitialClosed += scanForFloodFillPhase2;
			AdvertisingManager.Instance.ShowInterstitial();
		} else {
			scanForFloodFillPhase2();
		}
	}

	/// <summary>
	/// Mandala variant: for one frame the camera renders only the Default layer and the mandala
	/// lines are thinner while the clean texture is captured. Afterwards the old culling mask and
	/// line widths are restored before phase 2.
	/// </summary>
	private IEnumerator ScanForFloodfillInCoroutine(bool useCreatedMandala) {
		Dbug.TimerInit("Scan Floodfill 1");
		int oldCullingMask = mainCam.cullingMask;

		float time = Time.realtimeSinceStartup;
		if (useCreatedMandala) {
			mainCam.cullingMask = 1 << LayerMask.NameToLayer("Default");
			MandalaCreator.Instance.setAllLinesToSmallerWidth();
			yield return 1;
		} else {
			yield return 0;
		}
		Dbug.CurrentTimerStatus("1");
		SaveLoad.Instance.fetchTextureClean();
		Dbug.CurrentTimerStatus("2");
		if (useCreatedMandala) {
			MandalaCreator.Instance.setAllLinesToDefaultWidth();
			mainCam.cullingMask = oldCullingMask;
			yield return 1;
		}
		Dbug.CurrentTimerStatus("3");

		if (RemoteSettings.Settings.show_interstitials_before_coloringpage) {
			AdvertisingManager.Instance.OnInterstitialClosed += scanForFloodFillPhase2;
			AdvertisingManager.Instance.ShowInterstitial();
		} else {
			scanForFloodFillPhase2();
		}
	}
		
	private void scanForFloodFillPhase2() {
		StartCoroutine(ProcessScanForFloodFillPhase2());
	}

	private IEnumerator ProcessScanForFloodFillPhase2() {
		Dbug.TimerInit("FloodFill2");

		Dbug.CurrentTimerStatus("1");

		// Unsubscribes first, so one ad close triggers one scan; if the handler stayed subscribed,
		// every later interstitial would rerun the scan.
		AdvertisingManager.Instance.OnInterstitialClosed -= scanForFloodFillPhase2;

		// GetPixels32 returns rows starting from the bottom row, so a pixel's index is y * width +
		// x, with width taken as Screen.width.
		readingColors = SaveLoad.Instance.SavingTextureClean.GetPixels32();
		yield return 0;
		Dbug.CurrentTimerStatus("2");
		// Index where the last row starts in the flat array. Example: width 1080 and 3 rows give
		// 3240 pixels, so 2160.
		int bottomToTopLine = readingColors.Length - Screen.width;
		int leftToRightColumn = Screen.width - 1;
		int noOfPixels = readingColors.Length;
		// A pixel counts as a line when its red channel is below 240. Only red is tested, so (200,
		// 255, 255) is a line while (250, 0, 0) is fillable.
		byte maxColorIntensity = 240;

		//check for all pixels if they are watever
		for (int i = 0; i < noOfPixels; i++) {				
			boolReadingColor[i] = readingColors[i].r < maxColorIntensity;
		}

		yield return 0;
		Dbug.CurrentTimerStatus("3");

		//set al pixels to white if they are at the bottom or top line
		for (int i = 0; i < Screen.width; i++) {
			boolReadingColor[i] = true;
			boolReadingColor[i+bottomToTopLine] = true;
		}
		yield return 0;
	
		Dbug.CurrentTimerStatus("4");

		//set all pixels to white if they are on the left or right column
		for (int j = 0; j < noOfPixels; j = j + Screen.width) {
			boolReadingColor[j] = true;
			boolReadingColor[j + leftToRightColumn] = true;
		}	
		yield return 0;
		
		Dbug.CurrentTimerStatus("5");

		//enable drawer now that we are done
		fillDrawer.ActivateDrawer();
		DrawerMain.Instance.DrawingEnabled = true;
		DrawerMain.Instance.SetFloodfillEnabled(true);

		WindowManager.instance.ActivateDrawingToolButton("Fill", false);

		MainColorBarController.Instance.ResetColorBar();
		// The reset empties the history, so a saved drawing's history is restored once those pencils are gone.
		if (currentType == ColoringPageTypes.LoadedColoringPage || currentType == ColoringPageTypes.ColoredLoadedMandala) {
			yield return 0;
			MainColorBarController.Instance.LoadColorHystory(name);
		}
		MainColorBarController.Instance.ShowColorScrollExample();

		if (SettingsTheme.DoShowZoomExplain) {
			PopupManager.instance.ShowZoomExplain(true);
		}
	}

	/// <summary>
	/// Blank canvas: no page sprite, no flood fill and the line tool selected; it is logged as a
	/// new painting named 'clear'.
	/// </summary>
	public void ShowClearCanvas() {
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.IndexButtons, "BlankColoring", null, -9999);

		WindowManager.instance.ShowColoringCanvasBackground(true);
		DrawerMain.Instance.ClearCanvas();
		WindowManager.instance.SwitchToPage("canvas");

		kleurplaatOffset1.gameObject.SetActive(false);
		kleurplaatOffset2.gameObject.SetActive(false);

		kleurplaatRenderer.sprite = null;
		DrawerMain.Instance.SetFloodfillEnabled(false);

		WindowManager.instance.ActivateDrawingToolButton("Line", false);
		MainColorBarController.Instance.ResetColorBar();

		MainColorBarController.Instance.ShowColorScrollExample();

		DrawerMain.Instance.DrawingEnabled = true;
		name = "clear";
		currentThumbnailObject = null;
		currentType = ColoringPageTypes.CleanClearPage;
		DrawerMain.Instance.DrawingEnabled = true;
		DrawerMain.Instance.BoolSaveNecessary = false;
		Util.Logging.AnalyticsHandler.LogScreen("InGameBlankPage");

		Util.Logging.AnalyticsHandler.ResetUserColoringActions(name, currentType.ToString(), Time.realtimeSinceStartup);
		Util.Logging.AnalyticsHandler.CurrentUserColoringInformation.NewPainting = true;
		Util.Logging.AnalyticsHandler.StartedPaintingNewColoringPage(currentType.ToString(), name);
	}

	public void ShowMysteryCanvas() {
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.IndexButtons, "MysteryColoring", null, -9999);
		// Picks a random entry from the index resources. The as-cast yields null when the entry is
		// not a Sprite, and after two misses the popups are closed and nothing loads.
		Sprite loadedColoringPage = initColoringPageIndex.ColoringPageResources[random.Next(initColoringPageIndex.ColoringPageResources.Length)] as Sprite;
		if (loadedColoringPage == null) {
			//i know this is redundant and probably imposible. But stright error trapers might trip if the index is used after index is set to empty, or the last coloringpage was deleted from the array, and a reload is not yet proceeded.
			loadedColoringPage = initColoringPageIndex.ColoringPageResources[random.Next(initColoringPageIndex.ColoringPageResources.Length)] as Sprite;
		}
		if (loadedColoringPage == null) {
			PopupManager.instance.CloseAllPopups();
			return;
		}
		name = loadedColoringPage.name;

		WindowManager.instance.ShowColoringCanvasBackground(true);
		DrawerMain.Instance.ClearCanvas();
		WindowManager.instance.SwitchToPage("canvas");
		if (SettingsTheme.IsSimpleTheme) {
			StartCoroutine(mysteryButtonSpriteSwap.SetActiveSomeFrames(4));
		}
		DrawerMain.Instance.DrawingEnabled = false;
		DrawerMain.Instance.BoolSaveNecessary = false;
		
		// Mystery flag on and no saved drawing. currentType is set after this coroutine starts,
		// which is still early enough because it is read only in phase 2, frames later.
		StartCoroutine(loadKleurplaat(loadedColoringPage.name, true, false, false));

		WindowManager.instance.ActivateDrawingToolButton("Fill", false);

		MainColorBarController.Instance.ResetColorBar();
		currentThumbnailObject = null;
		currentType = ColoringPageTypes.CleanMysteryPage;
		kleurplaatOffset1.gameObject.SetActive(false);
		kleurplaatOffset2.gameObject.SetActive(false);
		Util.Logging.AnalyticsHandler.LogScreen("InGameMysteryPage");

		Util.Logging.AnalyticsHandler.ResetUserColoringActions(name, currentType.ToString(), Time.realtimeSinceStartup);
		Util.Logging.AnalyticsHandler.CurrentUserColoringInformation.NewPainting = true;
		Util.Logging.AnalyticsHandler.StartedPaintingNewColoringPage(currentType.ToString(), name);
	}

	/// <summary>
	/// Switches to the mandala creator with an empty canvas; no page sprite, no scan and no
	/// coloring-session analytics start here.
	/// </summary>
	public void ShowCreatorCanvas() {
		Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.IndexButtons, "MandalaCreator", null, -9999);

		WindowManager.instance.ShowColoringCanvasBackground(true);
		DrawerMain.Instance.ClearCanvas();
		WindowManager.instance.SwitchToPage("mandalacreator");
		kleurplaatRenderer.sprite = null;
		kleurplaatOffset1.gameObject.SetActive(false);
		kleurplaatOffset2.gameObject.SetActive(false);
		DrawerMain.Instance.DrawingEnabled = true;
		name = "creator";
		currentThumbnailObject = null;
		currentType = ColoringPageTypes.CleanCreatedMandala;
		DrawerMain.Instance.BoolSaveNecessary = false;
		Util.Logging.AnalyticsHandler.LogScreen("MandalaCreator");

		if (SettingsTheme.DoShowZoomExplain) {
			PopupManager.instance.ShowZoomExplain(true);
		}
	}

	/// <summary>
	/// Returns from the creator to coloring: the mandala drawing becomes the page, the scan runs
	/// through the mandala variant and the undo stack is cleared. name keeps whatever value the
	/// creator path set.
	/// </summary>
	public void ShowColoringPageFromCreator() {
		WindowManager.instance.ShowColoringCanvasBackground(true);
		ZoomContainer.Instance.ResetZoom();
		WindowManager.instance.SwitchToPage("canvas");
		DrawerMain.Instance.SetFloodfillEnabled(true);
		MainColorBarController.Instance.ResetColorBar();

		MainColorBarController.Instance.ShowColorScrollExample();
		StartCoroutine(ScanForFloodfillInCoroutine(true));

		WindowManager.instance.ActivateDrawingToolButton("Fill", false);

		currentType = ColoringPageTypes.CleanCreatedMandala;
		DrawerMain.Instance.clearUndoStack();
		Util.Logging.AnalyticsHandler.LogScreen("IngameColoring");

		Util.Logging.AnalyticsHandler.ResetUserColoringActions(name, currentType.ToString(), Time.realtimeSinceStartup);
		Util.Logging.AnalyticsHandler.CurrentUserColoringInformation.NewPainting = true;
		Util.Logging.AnalyticsHandler.StartedPaintingNewColoringPage(currentType.ToString(), name);
	}
}
