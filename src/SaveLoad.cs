/*
 * Saves and restores colored drawings for a Unity app. A dedicated saving camera renders the
 * canvas into a screen-sized render texture. The canvas region is read back into textures and
 * written as PNG or JPG images, plus XML lists of stamps and texts, under file stems built from
 * the page type and a timestamp. handleCanvasSizeChange must run first, because it sets the
 * capture rectangles, allocates the reusable textures and binds the render texture that every
 * later capture reads. SaveTotalDrawing drives a save and deletes partial files when a step fails.
 * Loading goes the other way through DrawDrawingOnCanvas, and sharing captures a region and passes
 * it to a share method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Assets.Util;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scene singleton whose serialized fields link it to the saving camera, the canvas renderer, the
/// stamp and text drawers and the GUI objects it switches on and off during capture and loading.
/// </summary>
public class SaveLoad : Singleton<SaveLoad>
{
    /// <summary>
    /// Subdirectory names under the storage root. Awake creates them, and they prefix the file
    /// stems, as in "clear/coloring_…" or "createdMandala/mandala_…".
    /// </summary>
    public const string SUB_DIRECTORY_BLANK = "clear";
    public const string SUB_DIRECTORY_MYSTERY = "mystery";
    public const string SUB_DIRECTORY_CREATED_MANDALA_CLEAN = "createdMandala";
    public const string SUB_DIRECTORY_CREATED_MANDALA_COLORED = "coloredMandala";

    [SerializeField]
    private SpriteRenderer loadedDrawingRenderer;

    [SerializeField]
    private GameObject waitPanel;

    [SerializeField]
    private GameObject clearCamera;

    [SerializeField]
    private GameObject coloringGUICanvas;

    [SerializeField]
    private GameObject stampBar;

    [SerializeField]
    private Coloring coloringPage;

    /// <summary>
    /// Scratch state shared by SaveStampsAndTexts, LoadStamps, LoadTexts and DrawLoadedObjects.
    /// Each save or load clears and refills these lists, so DrawLoadedObjects draws whatever the
    /// most recent load left here.
    /// </summary>
    List<StampSaveObject> StampList = new List<StampSaveObject>();
    List<TextSaveObject> TextList = new List<TextSaveObject>();

    private int canvasMinY;
    private int canvasMinX;
    private int canvasSizeX;
    private int canvasSizeY;
    private bool doSaveTotal;
    private string sharingMode;

    private float time;

    [SerializeField]
    private StampDrawer stampDrawer;

    [SerializeField]
    private TextDrawer textDrawer;

    private int ThumbScaleFactor = 3;

    /// <summary>
    /// Target of savingCamera, sized to the whole screen. ReadPixels copies from
    /// RenderTexture.active, which is why each capture sets it again before reading.
    /// </summary>
    private RenderTexture renderTexture;

    [SerializeField]
    private Camera savingCamera;

    [SerializeField]
    private Camera mainCamera;

    public Texture2D savingTextureClean;
    public Texture2D loadingTextureClean;
    public Texture2D sharingTexture;
    public Texture2D puzzleTexture;

    private Sprite backgroundImage;

    /// <summary>
    /// Pixel regions of the render texture that are read back: the whole canvas for clean and total
    /// images, a trimmed area for sharing and a puzzle area. handleCanvasSizeChange recomputes all
    /// three.
    /// </summary>
    private Rect CanvasRectangle;
    private Rect CanvasShareRectangle;
    private Rect CanvasPuzzleRectangle;

    public Texture2D SavingTextureClean
    {
        get
        {
            return this.savingTextureClean;
        }
    }

    void Awake()
    {
        // Creating the directories up front lets later writes to stems such as "mystery/name_…" go
        // straight into an existing folder.
        DrarodexIO.CreateDirectory(SUB_DIRECTORY_BLANK);
        DrarodexIO.CreateDirectory(SUB_DIRECTORY_MYSTERY);
        DrarodexIO.CreateDirectory(SUB_DIRECTORY_CREATED_MANDALA_CLEAN);
        DrarodexIO.CreateDirectory(SUB_DIRECTORY_CREATED_MANDALA_COLORED);
    }

    void Start()
    {

    }

    /// <summary>
    /// Must run whenever the canvas size changes and before any save, load or share. The textures
    /// allocated here have the canvas or rectangle sizes, and ReadPixels fills them from those same
    /// rectangles.
    /// </summary>
    public void handleCanvasSizeChange()
    {
        this.canvasMinY = CanvasBackground.Instance.CanvasMinY;
        this.canvasSizeY = CanvasBackground.Instance.CanvasHeight;
        this.canvasSizeX = Screen.width;

        // On Windows the canvas is read from y = -1. On other systems it starts at the canvas
        // bottom edge, canvasMinY.
        if (SystemInfo.operatingSystem.Substring(0, 7) == "Windows")
        {
            CanvasRectangle.x = 0;
            CanvasRectangle.y = -1;
        }
        else
        {
            CanvasRectangle.x = 0;
            CanvasRectangle.y = this.canvasMinY;
        }
        CanvasRectangle.width = this.canvasSizeX;
        CanvasRectangle.height = this.canvasSizeY;

        // Share area is 96% of the screen width, centred, reaching from the canvas bottom to 97.3%
        // of the screen height. Example: a 1000x2000 screen with canvasMinY 200 gives x 20, y 200,
        // width 960 and height 1946 - 200 = 1746.
        CanvasShareRectangle = new Rect(Mathf.RoundToInt(0.02f * canvasSizeX), canvasMinY, Mathf.RoundToInt(Screen.width * 0.96f), Mathf.RoundToInt(Screen.height * 0.973f - canvasMinY));

        // Landscape canvas: trim each side by 2% of the width, but never by more than half the
        // extra width. Example: a 2000x1500 canvas gives min(40, 250) = 40, so x is 40 and the
        // width is 1920.
        if (this.canvasSizeX > this.canvasSizeY)
        {
            float extraSpace = Mathf.Min(0.02f * canvasSizeX, (canvasSizeX - canvasSizeY) / 2f);
            CanvasPuzzleRectangle = new Rect(Mathf.RoundToInt(extraSpace), canvasMinY, Mathf.RoundToInt(Screen.width - 2 * extraSpace), Screen.height - canvasMinY);
        }
        else if (this.canvasSizeY / (float)this.canvasSizeX < 1.05f)
        {
            // Ipad and Iphone X, Y-size is large, but the extra space is above and under, so minor X adjustment is needed
            float extraSpace = Mathf.Min(0.02f * Screen.height, (canvasSizeY - canvasSizeX));
            // Example for the near-square case: a 1000x1030 canvas on a 1200-pixel-high screen
            // gives min(24, 30) = 24, so the height becomes 1030 - 24 = 1006 while the full width
            // is kept.
            CanvasPuzzleRectangle = new Rect(0, canvasMinY, Screen.width, canvasSizeY - Mathf.RoundToInt(extraSpace));
        }
        else
        {
            // Clearly taller canvas: start 1% of the screen height above canvasMinY and drop 4% of
            // the screen height from the canvas height.
            CanvasPuzzleRectangle = new Rect(0, canvasMinY + Mathf.RoundToInt(0.01f * Screen.height), Screen.width, canvasSizeY - Mathf.RoundToInt(0.04f * Screen.height));
        }

        // RGB24 with no mipmaps. Point filtering keeps the read-back pixels unsmoothed.
        this.savingTextureClean = new Texture2D(this.canvasSizeX, this.canvasSizeY, TextureFormat.RGB24, false);
        this.savingTextureClean.filterMode = FilterMode.Point;

        this.loadingTextureClean = new Texture2D(this.canvasSizeX, this.canvasSizeY, TextureFormat.RGB24, false);
        this.loadingTextureClean.filterMode = FilterMode.Point;

        this.sharingTexture = new Texture2D(Mathf.RoundToInt(this.CanvasShareRectangle.size.x), Mathf.RoundToInt(this.CanvasShareRectangle.size.y), TextureFormat.RGB24, false);
        this.puzzleTexture = new Texture2D(Mathf.RoundToInt(this.CanvasPuzzleRectangle.size.x), Mathf.RoundToInt(this.CanvasPuzzleRectangle.size.y), TextureFormat.RGB24, false);

        // Defining a render texture that is actually as large as the Camera rect
        renderTexture = new RenderTexture(Screen.width, Screen.height, 0);
        // Binding the camera to the render texture makes each savingCamera.Render() draw off
        // screen, where the capture rectangles are read.
        this.savingCamera.targetTexture = renderTexture;
        RenderTexture.active = renderTexture;

        // backgroundImage wraps loadingTextureClean at one pixel per unit. DrawDrawingOnCanvas
        // only has to load new bytes into that texture and assign this sprite.
        backgroundImage = Sprite.Create(this.loadingTextureClean, new Rect(0, 0, this.canvasSizeX, this.canvasSizeY), new Vector2(0.5f, 0.5f), 1f);
    }

    /// <summary>
    /// Saves when the app goes to the background. It skips this when the canvas is clear, an
    /// interstitial is in progress or the mandala creator page is open, then calls ShowWait(false)
    /// on the popup manager.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus && !DrawerMain.Instance.BoolCanvasClear && !AdvertisingManager.Instance.BusyWithInterstitial && WindowManager.instance.ActivePage != "mandalacreator")
        {
            this.SaveTotalDrawing();
            PopupManager.instance.ShowWait(false);
        }
    }

    /// <summary>
    /// Order of a save: pick a file stem from the page type, write stamps and texts, then the
    /// drawing images, then the clean mandala for a new created mandala. On any failure, delete the
    /// stem's files. On success, save the colour history, update the gallery and promote the page
    /// type from Clean to Loaded.
    /// </summary>
    public void SaveTotalDrawing()
    {
        Dbug.TimerInit("SaveDrawing");
        bool isDrawingSaved = false;
        bool allSaved = true;

        // Returns early when nothing has changed. A new created mandala passes even when
        // BoolSaveNecessary is false.
        if (!DrawerMain.Instance.BoolSaveNecessary && this.coloringPage.CurrentType != ColoringPageTypes.CleanCreatedMandala)
        {
            return;
        }
        ZoomContainer.Instance.ResetZoom();
        StampManager.Instance.DeactivateStampEditMode();
        TextManager.Instance.DeactivateTextEditMode();

        Dbug.CurrentTimerStatus("1");

        string timeString = "";
        string nameMandala = "";

        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanColoringPage)
        {
            // A new coloring page gets its name followed directly by a "yy_MM_dd_HH_mm_ss"
            // timestamp. Storing the stem in Name lets the Loaded branch below reuse it, so later
            // saves overwrite the same files.
            timeString = this.coloringPage.Name + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            this.coloringPage.Name = timeString;
        }
        else if (this.coloringPage.CurrentType == ColoringPageTypes.CleanClearPage)
        {
            timeString = "clear/coloring_" + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            this.coloringPage.Name = timeString;
        }
        else if (this.coloringPage.CurrentType == ColoringPageTypes.CleanMysteryPage)
        {
            timeString = "mystery/" + this.coloringPage.Name + "_" + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            this.coloringPage.Name = timeString;
        }
        else if (this.coloringPage.CurrentType == ColoringPageTypes.CleanCreatedMandala)
        {
            timeString = System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            string naamMandala = getNameForCreatedMandala();
            nameMandala = SUB_DIRECTORY_CREATED_MANDALA_CLEAN + "/" + naamMandala;
            timeString = SUB_DIRECTORY_CREATED_MANDALA_COLORED + "/" + naamMandala + "_" + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            this.coloringPage.Name = timeString;
        }
        else if (this.coloringPage.CurrentType == ColoringPageTypes.CleanLoadedMandala)
        {
            // Swaps the directory prefix. For example, "createdMandala/mandala_42" becomes
            // "coloredMandala/mandala_42_" followed by the timestamp, so the outline file stays
            // untouched.
            timeString = this.coloringPage.Name.Replace(SUB_DIRECTORY_CREATED_MANDALA_CLEAN, SUB_DIRECTORY_CREATED_MANDALA_COLORED) + "_" + System.DateTime.Now.ToString("yy_MM_dd_HH_mm_ss");
            this.coloringPage.Name = timeString;
        }
        else if (this.coloringPage.CurrentType == ColoringPageTypes.LoadedClearPage ||
                    this.coloringPage.CurrentType == ColoringPageTypes.LoadedColoringPage ||
                    this.coloringPage.CurrentType == ColoringPageTypes.LoadedMysteryPage ||
                    this.coloringPage.CurrentType == ColoringPageTypes.ColoredLoadedMandala)
        {
            // Pages that were saved before keep their stem, and their files are overwritten in
            // place.
            timeString = this.coloringPage.Name;
        }
        else
        {
            // Any other page type is not saved. The flag is cleared so the pending save is
            // dropped.
            DrawerMain.Instance.BoolSaveNecessary = false;
            return;
        }

        Dbug.CurrentTimerStatus("2");

        // In the simple theme, nothing is written on the mandala creator page, and elsewhere only
        // when a save is pending. isDrawingSaved records whether the gallery must be updated
        // later. The images are written only if the XML files succeeded.
        if (!SettingsTheme.IsSimpleTheme || WindowManager.instance.ActivePage != "mandalacreator")
        {
            if (!SettingsTheme.IsSimpleTheme || DrawerMain.Instance.BoolSaveNecessary)
            {
                isDrawingSaved = true;
                allSaved = this.SaveStampsAndTexts(timeString);
                if (allSaved)
                {
                    allSaved = this.SaveDrawing(timeString);
                }
                WindowManager.instance.MakeGalleryButtonActive(true);
            }
        }

        Dbug.CurrentTimerStatus("3");

        // The clean mandala outline is saved only after the colored files succeeded, so one
        // failure cleans up both stems together.
        if (Coloring.Instance.CurrentType == ColoringPageTypes.CleanCreatedMandala & allSaved)
        {
            allSaved = this.SaveCreatedMandala(nameMandala);
        }

        // On failure BoolSaveNecessary stays set and the page type is not promoted. Every file
        // either stem may have produced is deleted.
        if (!allSaved)
        {
            Debug.Log("Cleanup Saving Mandala");
            cleanupFailedSave(timeString, nameMandala);
            PopupManager.instance.ShowNotification("Saving has failed. Is your storage full?");
            return;
        }

        Dbug.CurrentTimerStatus("4");

        if (WindowManager.instance.ActivePage != "mandalacreator")
        {
            MainColorBarController.Instance.SaveColorHistory(timeString);
        }

        Dbug.CurrentTimerStatus("5");

        //If it is successful, replace slot
        DrawerMain.Instance.BoolSaveNecessary = false;
        // The gallery is touched only when its saved list is loaded and files were actually
        // written here. A page saved for the first time gets a new thumbnail. An existing tile
        // reloads its texture in place from the fresh _total.jpg. The tile is then moved to the
        // front.
        if (InitColoringpageIndex.instance.SavedDrawingsLoaded && isDrawingSaved)
        {
            if (this.coloringPage.CurrentType == ColoringPageTypes.CleanClearPage ||
                        this.coloringPage.CurrentType == ColoringPageTypes.CleanColoringPage ||
                        this.coloringPage.CurrentType == ColoringPageTypes.CleanMysteryPage ||
                        this.coloringPage.CurrentType == ColoringPageTypes.CleanCreatedMandala ||
                        this.coloringPage.CurrentType == ColoringPageTypes.CleanLoadedMandala)
            {
                InitColoringpageIndex.instance.AdSavedThumb(timeString, Coloring.Instance.CurrentType, true);
            }
            else
            {
                Texture2D tex = this.coloringPage.CurrentThumbnailObject.transform.Find("ClearColoringpageImage").gameObject.GetComponent<Image>().sprite.texture;
                tex.LoadImage(DrarodexIO.ReadBytes(DrarodexIO.GetValidatedExistingImageFileName(timeString + "_total.jpg", DrarodexIO.ImageEncoding.Any)));
            }
            InitColoringpageIndex.instance.SetAsFirstInSavedScrollrect(timeString);
            InitColoringpageIndex.instance.SetScrollrectToBeginning();
        }

        Dbug.CurrentTimerStatus("5");

        //Analytics
        Util.Logging.AnalyticsHandler.FinishedPaintingColoringPage();
       
        // Promotion means the next save of this page takes the Loaded branch and reuses the same
        // stem. No target type is also a source for a later check, so each page moves at most one
        // step.
        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanClearPage)
        {
            this.coloringPage.CurrentType = ColoringPageTypes.LoadedClearPage;
        }
        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanColoringPage)
        {
            this.coloringPage.CurrentType = ColoringPageTypes.LoadedColoringPage;
        }
        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanMysteryPage)
        {
            this.coloringPage.CurrentType = ColoringPageTypes.LoadedMysteryPage;
        }
        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanCreatedMandala)
        {
            this.coloringPage.CurrentType = ColoringPageTypes.ColoredLoadedMandala;
        }
        if (this.coloringPage.CurrentType == ColoringPageTypes.CleanLoadedMandala)
        {
            this.coloringPage.CurrentType = ColoringPageTypes.ColoredLoadedMandala;
        }
    }

    /// <summary>
    /// Renders the canvas twice. The first render hides the stamp and text containers, giving
    /// _clean.png with the coloring alone, which DrawDrawingOnCanvas later loads before redrawing
    /// the stamps on top. The second render shows them, giving _share.jpg and a half-size
    /// _total.jpg thumbnail. Helper lines are hidden for both captures.
    /// </summary>
    private bool SaveDrawing(string directoryFileName)
    {
        Dbug.TimerInit("SaveCurrentDrawing");
        MandalaCreator.Instance.ShowHelperLines(false);

        // The thumbnail is half the canvas size. For example, a 1080x1920 canvas gives 540x960.
        // Integer division already drops any odd pixel.
        int xResizeScale = Mathf.FloorToInt((canvasSizeX / 2));
        int yResizeScale = Mathf.FloorToInt((canvasSizeY / 2));

        Texture2D image = new Texture2D(this.canvasSizeX, this.canvasSizeY, TextureFormat.RGB24, false);

        // Read screen contents into the texture
        Dbug.CurrentTimerStatus("1");

        RenderTexture.active = renderTexture;

        this.savingCamera.gameObject.SetActive(true);

        Dbug.CurrentTimerStatus("2");

        StampManager.Instance.StampContainerParent.gameObject.SetActive(false);
        TextManager.Instance.TextContainerParent.gameObject.SetActive(false);

        this.savingCamera.Render();
        image.ReadPixels(this.CanvasRectangle, 0, 0, false);

        image.Apply();

        Dbug.CurrentTimerStatus("3");

        // save in memory
        try
        {
            // Encode texture into PNG
            byte[] bytes = image.EncodeToPNG();

            Dbug.CurrentTimerStatus("3b");

            // A false return from WriteBytes becomes an exception, so a single catch handles both
            // failure kinds.
            if (!DrarodexIO.WriteBytes(directoryFileName + "_clean.png", bytes))
            {
                throw new IOException("Writing " + directoryFileName + "_clean.png failed");
            }
        }
        catch (Exception e)
        {
            // Restores everything hidden or enabled above before reporting failure. Without this,
            // stamps, texts and helper lines would stay invisible after a failed save.
            StampManager.Instance.StampContainerParent.gameObject.SetActive(true);
            TextManager.Instance.TextContainerParent.gameObject.SetActive(true);
            this.savingCamera.gameObject.SetActive(false);
            if (WindowManager.instance.ActivePage == "mandalacreator")
            {
                MandalaCreator.Instance.ShowHelperLines(true);
            }
            Destroy(image);
            return false;
        }

        //Save share
        Dbug.CurrentTimerStatus("4");

        StampManager.Instance.StampContainerParent.gameObject.SetActive(true);
        TextManager.Instance.TextContainerParent.gameObject.SetActive(true);

        Dbug.CurrentTimerStatus("4a");

        this.savingCamera.Render();
        image.ReadPixels(this.CanvasRectangle, 0, 0, false);

        Dbug.CurrentTimerStatus("4b");

        image.Apply();

        Dbug.CurrentTimerStatus("5");

        // Removes any _share.png for this stem before writing the share image as JPG.
        DrarodexIO.Delete(directoryFileName + "_share.png");
        DrarodexIO.ExportTextureToImageFormat(image, directoryFileName + "_share.jpg", DrarodexIO.ImageEncoding.JPG);

        Dbug.CurrentTimerStatus("5a");

        this.savingCamera.gameObject.SetActive(false);

        Dbug.CurrentTimerStatus("5b");

        // Create Thumbnails
        DrarodexImageUtils.CreateThumbnail(image, directoryFileName + "_total.jpg", xResizeScale, yResizeScale);
        Destroy(image);

        Dbug.CurrentTimerStatus("5c");

        if (WindowManager.instance.ActivePage == "mandalacreator")
        {
            MandalaCreator.Instance.ShowHelperLines(true);
        }

        Dbug.CurrentTimerStatus("6");

        return true;
    }

    /// <summary>
    /// Saves under a new random name in createdMandala and discards the success result.
    /// </summary>
    public void SaveCreatedMandala()
    {
        Debug.Log("Save Create Mandala without knowing name");
        SaveCreatedMandala("createdMandala/" + getNameForCreatedMandala());
    }

    private string getNameForCreatedMandala()
    {
        // Random.value lies in [0, 1], so the suffix runs from "mandala_0" to
        // "mandala_1000000000".
        string randomNumber = Mathf.RoundToInt(UnityEngine.Random.value * 1000000000).ToString();

        return "mandala_" + randomNumber;
    }

    public bool SaveCreatedMandala(string naam)
    {
        Debug.Log("Save Created Mandala 1: " + naam);
        // In subscription mode without premium, nothing is written, yet true is returned, so
        // SaveTotalDrawing treats it as success.
        if (ColoringPageStore.Instance.ActiveStoreMode == StoreMode.Subscription ||
            ColoringPageStore.Instance.ActiveStoreMode == StoreMode.Subscription)
        {
            if (!ColoringPageStore.Instance.IsPremiumBought)
            {
                return true;
            }
        }
        Debug.Log("Save Created Mandala 2: " + naam);
        // We save the image in two resolutions
        int thumbnailsizeFactor = 3;

        // Thumbnail divisor is 3, or 2 on screens under 1200 pixels high. For example, a 1080x1920
        // canvas with divisor 3 gives a 360x640 thumbnail.
        if (Screen.height < 1200)
        {
            thumbnailsizeFactor = 2;
        }

        ZoomContainer.Instance.ResetZoom();

        int xResizeScale = Mathf.FloorToInt((canvasSizeX / thumbnailsizeFactor));
        int yResizeScale = Mathf.FloorToInt((canvasSizeY / thumbnailsizeFactor));

        // ARGB32 keeps the alpha channel in the PNG, unlike the RGB24 drawing captures.
        Texture2D image = new Texture2D(canvasSizeX, canvasSizeY, TextureFormat.ARGB32, false);
        int cullingMaskLayer = savingCamera.cullingMask;

        RenderTexture.active = renderTexture;
        savingCamera.gameObject.SetActive(true);

        // Only the CreatedColoringPage layer is rendered, so the capture holds the created page
        // alone. The saved mask is restored on both the failure and the success paths.
        savingCamera.cullingMask = 1 << LayerMask.NameToLayer("CreatedColoringPage");
        savingCamera.Render();
        image.ReadPixels(CanvasRectangle, 0, 0, false);
        image.Apply();

        try
        {
            if (!DrarodexIO.WriteBytes(naam + ".png", image.EncodeToPNG()))
            {
                throw new IOException("Writing " + naam + ".png failed");
            }
        }
        catch (Exception e)
        {
            savingCamera.cullingMask = cullingMaskLayer;
            savingCamera.gameObject.SetActive(false);
            Destroy(image);
            return false;
        }

        savingCamera.gameObject.SetActive(false);

        DrarodexImageUtils.CreateThumbnail(image, naam + "_thumb.jpg", xResizeScale, yResizeScale);
        Destroy(image);

        // Adds the new outline to the index after its PNG and thumbnail exist.
        InitColoringpageIndex.instance.AdCreatedMandalaToIndex(naam);

        savingCamera.cullingMask = cullingMaskLayer;

        Debug.Log("Save Created Mandala 3: " + naam);
        return true;
    }

    private void cleanupFailedSave(string name, string mandalaname)
    {
        // Deletes every suffix that SaveStampsAndTexts, SaveDrawing and SaveCreatedMandala can
        // write, including the PNG variants of the share and thumbnail images.
        DrarodexIO.Delete(name + ".xml");
        DrarodexIO.Delete(name + "_text.xml");
        DrarodexIO.Delete(name + "_clean.png");
        DrarodexIO.Delete(name + "_share.png");
        DrarodexIO.Delete(name + "_share.jpg");
        DrarodexIO.Delete(name + "_total.png");
        DrarodexIO.Delete(name + "_total.jpg");

        DrarodexIO.Delete(mandalaname + ".png");
        DrarodexIO.Delete(mandalaname + "_thumb.png");
        DrarodexIO.Delete(mandalaname + "_thumb.jpg");
    }

    /// <summary>
    /// All three fetch methods render once and copy one rectangle into a texture of the same size
    /// prepared by handleCanvasSizeChange, then switch the camera off again.
    /// </summary>
    public void fetchTextureClean()
    {
        this.savingCamera.gameObject.SetActive(true);
        RenderTexture.active = renderTexture;
        this.savingCamera.Render();
        this.savingTextureClean.ReadPixels(this.CanvasRectangle, 0, 0, false);
        this.savingTextureClean.Apply();
        this.savingCamera.gameObject.SetActive(false);
    }

    public void fetchTextureFullShare()
    {
        this.savingCamera.gameObject.SetActive(true);
        RenderTexture.active = renderTexture;
        this.savingCamera.Render();
        this.sharingTexture.ReadPixels(this.CanvasShareRectangle, 0, 0, false);
        this.sharingTexture.Apply();
        this.savingCamera.gameObject.SetActive(false);
    }

    public void fetchTextureFullPuzzle()
    {
        this.savingCamera.gameObject.SetActive(true);
        RenderTexture.active = renderTexture;
        this.savingCamera.Render();
        this.puzzleTexture.ReadPixels(this.CanvasPuzzleRectangle, 0, 0, false);
        this.puzzleTexture.Apply();
        this.savingCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// Accepts any supported image encoding and returns an ARGB32 texture.
    /// </summary>
    public Texture2D GetTextureFromDisk(string FileNaam)
    {
        return DrarodexIO.ImportImageToTexture(FileNaam, DrarodexIO.ImageEncoding.Any, TextureFormat.ARGB32);
    }

    public void DrawDrawingOnCanvas(string naam)
    {
        try
        {
            Debug.Log("DrawDrawingOnCanvas loading old .png method");
            // Loading into loadingTextureClean updates the texture that backgroundImage wraps, so
            // assigning that sprite shows the loaded drawing.
            this.loadingTextureClean.LoadImage(DrarodexIO.ReadBytes(naam + "_clean.png"));
            this.loadedDrawingRenderer.sprite = this.backgroundImage;

            LoadStamps(naam);
            LoadTexts(naam);

            DrawLoadedObjects();
        }
        catch (Exception e)
        {
            // Any failure is only logged. Steps that already ran stay applied, so the canvas can
            // end up partly loaded.
            Debug.Log("Error....: " + e.Message);
        }
    }

    public bool DrawingExists(string naam)
    {
        // A drawing counts as saved when its total thumbnail exists, as resolved by
        // GetValidatedExistingImageFileName.
        return DrarodexIO.Exists(DrarodexIO.GetValidatedExistingImageFileName(naam + "_total.jpg"));
    }

    public void ShareOnNextFrame(string mode)
    {
        ZoomContainer.Instance.ResetZoom();
        StartCoroutine(shareOnNextFrame(mode));
    }

    /// <summary>
    /// Yielding one frame lets the closed popups and the wait panel render before the capture and
    /// share run.
    /// </summary>
    IEnumerator shareOnNextFrame(string mode)
    {
        PopupManager.instance.CloseAllPopups();
        this.waitPanel.SetActive(true);
        yield return null;
        this.ShareDrawing(mode);
    }

    private void ShareDrawing(string mode)
    {
        // Puzzle mode reads the puzzle rectangle into puzzleTexture. Every other mode reads the
        // share rectangle into sharingTexture. The wait panel is not hidden here.
        waitPanel.SetActive(true);

        if (mode == "puzzle")
        {
            fetchTextureFullPuzzle();
        }
        else
        {
            fetchTextureFullShare();
        }
        Util.Logging.AnalyticsHandler.LogDefaultActivityEvent(Util.Logging.AnalyticsHandler.LogType.ShareColoringPageGallery, "ShareMode", mode, -9999);
        ShareByMode(mode, Sharing.ShareImageTextureOnAndroidWithMethod);
    }

    /// <summary>
    /// The message and the method of each share mode, handed to share with the picture of the canvas.
    /// </summary>
    private void ShareByMode(string mode, Action<string, Texture2D, sharingMethods> share)
    {
        // A mode not listed below shares nothing. "face" sends the link without the share message,
        // and "puzzle" hands over puzzleTexture instead of sharingTexture.
        string link;
                
        if (mode == "all")
        {
            link = SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl;
            share(link, this.sharingTexture, sharingMethods.General);
        }
        else if (mode == "face")
        {
            link = SettingsTheme.AppHttpUrl ;
            share(link, this.sharingTexture, sharingMethods.Facebook);
        }
        else if (mode == "mail")
        {
            link = SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl;
            share(link, this.sharingTexture, sharingMethods.Email);
        }
        else if (mode == "twit")
        {
            link = SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl;
            share(link, this.sharingTexture, sharingMethods.Twitter);
        }
        else if (mode == "whatsapp")
        {
            link = SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl;            
            share(link, this.sharingTexture, sharingMethods.Whatsapp);
        }
        else if (mode == "puzzle")
        {
            link = SettingsLocale.ShareMessage + SettingsTheme.AppHttpUrl;
            share(link, this.puzzleTexture, sharingMethods.Puzzle);
        }
    }

    /// <summary>
    /// A button of the gallery's share popup: the active tile's saved picture, by the mode's method and message.
    /// </summary>
    public void ShareFromGallery(string mode)
    {
        PopupManager.instance.ClosePopup(PopupType.ShareFromGallery);
        // Shares the stored _share.jpg of the active tile by file name. The texture argument is
        // ignored, so every mode, puzzle included, sends that one file.
        string imageFileName = ColoringPageThumbnail.activeThumbnail.ColoringPageName + "_share.jpg";
        ShareByMode(mode, (link, texture, method) => Sharing.ShareImageFileOnAndroidWithMethod(link, imageFileName, method));
    }

    public void ShareOniOS()
    {
        StartCoroutine(this.shareOniOS());
    }

    /// <summary>
    /// Only refreshes sharingTexture one frame after the wait panel appears, then hides the panel.
    /// No share call is made here.
    /// </summary>
    IEnumerator shareOniOS()
    {
        PopupManager.instance.CloseAllPopups();
        this.waitPanel.SetActive(true);
        yield return null;
        this.fetchTextureFullShare();
        this.waitPanel.SetActive(false);
    }

    /// <summary>
    /// Maps each saved drawing's _total file to its last write time. Files from subdirectories are
    /// keyed as combined paths, and root files are keyed as GetFileList returns them. A null
    /// listing is skipped, and Dictionary.Add throws if the same key appears twice.
    /// </summary>
    public Dictionary<string, DateTime> getSavedDrawingFileNames()
    {
        Dictionary<string, DateTime> def = new Dictionary<string, DateTime>();

        IEnumerable<string> defFileNames = DrarodexIO.GetFileList(SUB_DIRECTORY_BLANK, "*_total.*");
        if (defFileNames != null)
        {
            foreach (var fileName in defFileNames)
            {
                def.Add(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_BLANK, fileName), DrarodexIO.GetLastWriteTime(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_BLANK, fileName)));
            }
        }

        defFileNames = DrarodexIO.GetFileList(SUB_DIRECTORY_CREATED_MANDALA_COLORED, "*_total.*");
        if (defFileNames != null)
        {
            foreach (var fileName in defFileNames)
            {
                def.Add(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_CREATED_MANDALA_COLORED, fileName), DrarodexIO.GetLastWriteTime(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_CREATED_MANDALA_COLORED, fileName)));
            }
        }

        defFileNames = DrarodexIO.GetFileList("/", "*_total.*");
        if (defFileNames != null)
        {
            foreach (var fileName in defFileNames)
            {
                def.Add(fileName, DrarodexIO.GetLastWriteTime(fileName));
            }
        }

        defFileNames = DrarodexIO.GetFileList(SUB_DIRECTORY_MYSTERY, "*_total.*");
        if (defFileNames != null)
        {
            foreach (var fileName in defFileNames)
            {
                def.Add(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_MYSTERY, fileName), DrarodexIO.GetLastWriteTime(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_MYSTERY, fileName)));
            }
        }

        return def;
    }

    public Dictionary<string, DateTime> getCreatedColoringpageFileNames()
    {
        Dictionary<string, DateTime> def = new Dictionary<string, DateTime>();

        // Created outlines are found through their _thumb files, so each key is a thumbnail path
        // and not the PNG.
        IEnumerable<string> defFileNames = DrarodexIO.GetFileList(SUB_DIRECTORY_CREATED_MANDALA_CLEAN, "*_thumb.*");
        if (defFileNames != null)
        {
            foreach (var fileName in defFileNames)
            {
                def.Add(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_CREATED_MANDALA_CLEAN, fileName), DrarodexIO.GetLastWriteTime(DrarodexIO.GetCombinedPath(SUB_DIRECTORY_CREATED_MANDALA_CLEAN, fileName)));
            }
        }

        return def;
    }

    /// <summary>
    /// Walks the stamp container. For every active child index i, it reads the StampObject there
    /// and the TextObject at the same index i of the text container. Each object found takes the
    /// next iterator value as its sortingOrder. For example, if child 1 is inactive and children 0
    /// and 2 hold stamps, the orders are 0 and 1, with no gap.
    /// </summary>
    public bool SaveStampsAndTexts(string DirFileName)
    {
        StampList.Clear();
        TextList.Clear();

        StampObject Stamp = null;
        TextObject Text = null;
        int iterator = 0;

        // Stamps with order -1 no longer exist after loading, so the iterator fills empty order 'holes' to keep Undo working
        for (int i = 0; i < StampManager.Instance.StampContainerParent.childCount; i++)
        {
            // Find first that is enabled, as the collection is ordered in perfect order of last created to last to be created.
            if (StampManager.Instance.StampContainerParent.GetChild(i).gameObject.activeInHierarchy)
            {
                Stamp = StampManager.Instance.StampContainerParent.GetChild(i).GetComponent<StampObject>();
                Text = TextManager.Instance.TextContainerParent.GetChild(i).GetComponent<TextObject>();

                if (Stamp != null)
                {
                    StampList.Add(new StampSaveObject(Stamp.ContainerRectPositionX, Stamp.ContainerRectPositionY, Stamp.ContainerRectSizeDeltaX, Stamp.ContainerRectSizeDeltaY, Stamp.ContainerRectRotationZ, Stamp.FlipX, Stamp.FlipY, Stamp.SpriteName, iterator));
                    Stamp = null;
                    iterator += 1;
                }
                if (Text != null)
                {
                    TextList.Add(new TextSaveObject(Text.ContainerRectPositionX, Text.ContainerRectPositionY, Text.ContainerRectSizeDeltaX, Text.ContainerRectSizeDeltaY, Text.ContainerRectRotationZ, Text.TextColor, Text.Font, Text.FontStyle, Text.ParsedText, Text.IsNonLatin, iterator));
                    Text = null;
                    iterator += 1;
                }
            }
        }

        Stream writer = null;
        try
        {
            //Save stamps to xml
            writer = DrarodexIO.CreateFileStream(DirFileName + ".xml");
            // Each list is written as XML to its own file: the stem plus ".xml" for stamps and
            // "_text.xml" for texts.
            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(StampList.GetType());
            serializer.Serialize(writer, StampList);
            writer.Close();

            //Save texts to xml
            writer = DrarodexIO.CreateFileStream(DirFileName + "_text.xml");
            serializer = new System.Xml.Serialization.XmlSerializer(TextList.GetType());
            serializer.Serialize(writer, TextList);
            writer.Close();
        }
        catch (Exception e)
        {
            // Closes whichever stream was open when the exception occurred. The false result makes
            // SaveTotalDrawing delete the partial files.
            writer?.Close();
            return false;
        }

        return true;
    }

    /// <summary>
    /// Prefers XML over the legacy binary .csl file. With neither present, StampList stays empty.
    /// </summary>
    public void LoadStamps(string filenaam)
    {
        StampList.Clear();

        string extension = null;

        // Older saves use the binary .csl format instead of xml.
        if (DrarodexIO.Exists(filenaam + ".xml"))
            extension = ".xml";
        else if (DrarodexIO.Exists(filenaam + ".csl"))
            extension = ".csl";

        if (extension != null)
        {
            using FileStream f = DrarodexIO.ReadFileStream(filenaam + extension);

            //XML
            if (extension == ".xml")
            {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(StampList.GetType());
                StampList = ser.Deserialize(f) as List<StampSaveObject>;
            }
            //Binary CSL
            else if (extension == ".csl")
            {
                BinaryFormatter bf = new BinaryFormatter();
                // The binder limits which types the BinaryFormatter can create from the .csl
                // stream.
                bf.Binder = new StampListBinder();
                StampList = bf.Deserialize(f) as List<StampSaveObject>;
            }

            f.Close();   
        }
    }

    /// <summary>
    /// Texts exist only in XML form. Without a _text.xml file, TextList stays empty.
    /// </summary>
    public void LoadTexts(string filenaam)
    {
        TextList.Clear();

        string extension = null;

        if (DrarodexIO.Exists(filenaam + "_text.xml"))
            extension = "_text.xml";

        if (extension != null)
        {
            using FileStream f = DrarodexIO.ReadFileStream(filenaam + extension);

            //XML
            if (extension == "_text.xml")
            {
                System.Xml.Serialization.XmlSerializer ser = new System.Xml.Serialization.XmlSerializer(TextList.GetType());
                TextList = ser.Deserialize(f) as List<TextSaveObject>;
            }

            f.Close();
        }
    }

    /// <summary>
    /// Redraws the loaded lists. If there are no texts and either a single stamp or only stamps
    /// with sortingOrder 0, they are drawn in list order. Otherwise, for each order from 0 to count
    /// - 1, the stamp and then the text holding that order are drawn.
    /// </summary>
    public void DrawLoadedObjects()
    {

        int TextListCount = TextList.Count;
        int StampListCount = StampList.Count;

        if (StampListCount + TextListCount == 0)
            return;

        bool quickLoad = true;

        // SCENARIO: probably legacy savegame, Load old format pre update 1-4-2014, where the stamps use eachothers sortingorder
        if (TextListCount == 0)
        {
            // If there are no texts, the quick-load path can be used
            if (StampListCount == 1)
            {
                quickLoad = true;
            }
            else if (StampListCount > 1)
            {
                foreach (StampSaveObject stamp in StampList)
                {
                    if (stamp.sortingOrder != 0)
                    {
                        quickLoad = false;
                        break;
                    }
                }
            }
        }
        else if (TextListCount > 0)
        {
            quickLoad = false;
        }

        if (quickLoad)
        {
            // The stamp bar, and in the simple theme the coloring GUI canvas, is switched on while
            // the drawers run and switched off afterwards.
            ToggleStampBar(true);
            foreach (StampSaveObject stamp in StampList)
            {
                if (stamp != null)
                {
                    stampDrawer.DrawFromObject(stamp);
                }
            }
            ToggleStampBar(false);
            return;
        }

        ToggleStampBar(true);

        // SCENARIO: New format, Load the stamps and text in order of z-depth
        int totalCount = StampList.Count + TextList.Count;

        StampSaveObject stampObj = null;
        TextSaveObject textObj = null;

        for (int currentIndex = 0; currentIndex < totalCount; currentIndex++)
        {
            try
            {
                // Find first with the correct ordering value
                stampObj = StampList.Where(s => s.sortingOrder == currentIndex).First();
                if (stampObj != null)
                {
                    stampDrawer.DrawFromObject(stampObj);
                    stampObj = null;
                }
            }
            catch (Exception e)
            {

            }

            try
            {
                textObj = TextList.Where(s => s.sortingOrder == currentIndex).First();
                if (textObj != null)
                {
                    textDrawer.DrawFromObject(textObj);
                    textObj = null;
                }
            }
            catch
            {
            }
        }
        ToggleStampBar(false);
    }

    // Called just from this class to ensure failsafe enable/disable of the stampBar in DrawLoadedObjects
    public void ToggleStampBar(bool pBool)
    {
        if (SettingsTheme.IsSimpleTheme)
        {
            this.coloringGUICanvas.SetActive(pBool);
        }

        this.stampBar.SetActive(pBool);
    }

    // Only the stamp list types may be read from legacy binary stamp files.
    private sealed class StampListBinder : SerializationBinder
    {
        /// <summary>
        /// Resolves the requested type and returns it only for List&lt;StampSaveObject&gt;,
        /// StampSaveObject or StampSaveObject[]. Any other type raises SerializationException,
        /// which leaves LoadStamps and is logged by DrawDrawingOnCanvas.
        /// </summary>
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type == typeof(List<StampSaveObject>) || type == typeof(StampSaveObject) || type == typeof(StampSaveObject[]))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in stamp file: " + typeName);
        }
    }
}
