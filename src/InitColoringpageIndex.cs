/*
 * Builds the coloring-page index UI from two sources: bundled page sprites loaded from Resources
 * and user files read from disk through SaveLoad. Page thumbnails go either into one scrolling
 * list or into per-category panels reached from a category overview, and saved drawings fill a
 * separate gallery that Start loads in a coroutine. LoadColoringpageThumbnails has to run before
 * the category methods, because it records the panel sizes that thumbnail heights use and the
 * overview anchors that the category slide tweens return to. Scheduled-release settings, screen
 * height and store state decide which pages appear, which get a new marker and which are locked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InitColoringpageIndex : Singleton<InitColoringpageIndex> {
    private const string myDesignsCategoryName = "My Designs";
    private const string newColoringPagesCategoryName = "New";
    private static InitColoringpageIndex _instance;
	[SerializeField]
	GameObject CleanColoringpagePanel;
    [SerializeField]
    GameObject CategoryOverviewPanel;
    [SerializeField]
    GameObject CategoryOverviewSlider;
    [SerializeField]
    GameObject ClearColoringpageLayoutGroup;
	[SerializeField]
	GameObject SavedDrawingsLayoutGroup;
    [SerializeField]
    GameObject CategoryOverviewLayoutGroup;
	[SerializeField]
    GameObject ClearColoringpagePrefab;
    [SerializeField]
    GameObject SavedDrawingPrefab;
    [SerializeField]
    GameObject CategoryThumbPrefab;
    [SerializeField]
    GameObject sliderSavedDrawings;
    [SerializeField]
    GameObject ClearColoringPagesContainer;
    [SerializeField]
    GameObject BackButton;
    /// <summary>
    /// Thumbnail objects keyed by page name. A repeated name replaces the entry, so later lookups
    /// such as LockAllColoringPages reach only the newest object with that name.
    /// </summary>
    private Dictionary<string, GameObject> coloringThumbNails = new Dictionary<string, GameObject>();
    private List<Sprite> listColoringPageResources = new List<Sprite>();
    private Dictionary<string, GameObject> savedDrawingThumbnails = new Dictionary<string, GameObject>();
    /// <summary>
    /// Cloned page panels keyed by category name. Each clone starts inactive, and OpenCategory
    /// activates it.
    /// </summary>
    private Dictionary<string, GameObject> categoryPanels = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> categoryThumbnails = new Dictionary<string, GameObject>();
    /// <summary>
    /// These three sizes are read in LoadColoringpageThumbnails and stay 0 until then, which makes
    /// the minHeight values computed from them 0.
    /// </summary>
    private float coloringpagePanelHeight;
    private float coloringpagePanelWidth;
    private float savedPageThumbWidth;
    private UnityEngine.Object[] coloringPageResources;
    private Texture2D currentTexture;
    private Sprite currentSprite;
    private Vector3 unitVector = new Vector3(1f, 1f, 1f);
    [SerializeField]
    GameObject SavedDrawingsScrollBox;
    [SerializeField]
    GameObject LoadingIndicator;
    [SerializeField]
    ScrollRect SavedDraweingsScrollRect;
    [SerializeField]
    ScrollRect CleanColoringPagesScrollRect;
    private string coloringName;
    private string filename;
    private string activeCategory;
    /// <summary>
    /// Set only at the very end of LoadSavedThumbs, so it blocks a repeat load only after a load
    /// has finished.
    /// </summary>
    private bool savedDrawingsLoaded = false;
    private bool isCategoryOpen = false;
    private Vector2 categoryPanelVisibleAnchorPositionMax;
    private Vector2 categoryPanelVisibleAnchorPositionMin;

    #region Properties

    /// <summary>
    /// Looks the component up in the scene on first use and caches it in _instance.
    /// </summary>
    public static InitColoringpageIndex instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<InitColoringpageIndex>();
            }
            return _instance;
        }
    }

    public float ColoringpagePanelHeight {
        get {
            return coloringpagePanelHeight;
        }
    }
    public UnityEngine.Object[] ColoringPageResources {
        get {
            return coloringPageResources;
        }
    }
    public List<Sprite> ListColoringPageResources {
        get {
            return listColoringPageResources;
        }
    }
    public bool SavedDrawingsLoaded {
        get {
            return savedDrawingsLoaded;
        }
    }
    public bool IsCategoryOpen {
        get {
            return isCategoryOpen;
        }
    }
    #endregion




    /// <summary>
    /// Begins loading the saved-drawing gallery as soon as the object starts.
    /// </summary>
    void Start()    {
        LoadSavedThumbsAfter();
    }



    public void LoadColoringpageThumbnails()
    {
        // The panel sizes must be read before any thumbnail is built, because adCategory,
        // AdColoringPageThumbnail and AdSavedThumb scale their heights by these widths.
        coloringpagePanelHeight = ClearColoringpageLayoutGroup.transform.parent.GetComponent<RectTransform>().sizeDelta.y;
        coloringpagePanelWidth = ClearColoringpageLayoutGroup.transform.parent.GetComponent<RectTransform>().sizeDelta.x;
        savedPageThumbWidth = SavedDrawingsLayoutGroup.transform.parent.GetComponent<RectTransform>().sizeDelta.x;


        // Category mode needs UseCategories and more than two page-to-category mappings. With two
        // or fewer, the flat list is used even when categories are enabled.
        if (PersistiveSettings.UseCategories && SettingsTheme.ColoringPagesInCategory.Count > 2) {
            WriteLog.Write(" load coloringpages in categories count>" + SettingsTheme.ColoringPagesInCategory.Count);
            loadColoringPagesInCategories();
        } else {
            WriteLog.Write(" load coloringpages in one list");
            loadColoringPagesInOneList();
            CleanColoringpagePanel.SetActive(true);
        }
        if (PersistiveSettings.UseCategories == true) {
            // The overview's starting anchors count as the visible position. OpenCategory and
            // GoToCategoryOverview slide panels relative to them, so both need this method to have
            // run with categories on.
            categoryPanelVisibleAnchorPositionMax = CategoryOverviewPanel.GetComponent<RectTransform>().anchorMax;
            categoryPanelVisibleAnchorPositionMin = CategoryOverviewPanel.GetComponent<RectTransform>().anchorMin;
        }
    }
    /// <summary>
    /// Fills category panels in two passes. First the user's created designs go into "My Designs",
    /// newest first. Then each page in the category mapping goes to "New" if it is still flagged
    /// new, or else to its mapped category.
    /// </summary>
    private void loadColoringPagesInCategories() {
        Dictionary<string, DateTime> createdColoringpages = SaveLoad.Instance.getCreatedColoringpageFileNames();
        if (createdColoringpages.Count > 0) {            
            foreach (var filename in createdColoringpages.OrderByDescending(p => p.Value)) {
                // Only "_thumb" files count. Substring drops a 10-character suffix:
                // "star_thumb.jpg" becomes "star".
                if (filename.Key.Contains("_thumb")) {
                    Texture2D texture = SaveLoad.Instance.GetTextureFromDisk(filename.Key);
                    Sprite thumbSprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
                    // The first design seen is the newest, so its sprite becomes the category
                    // cover.
                    if (!categoryPanels.ContainsKey(myDesignsCategoryName)) {                        
                        adCategory(myDesignsCategoryName, thumbSprite);
                    }                    
                    if (SettingsTheme.IsSimpleTheme) {
                        // The page container inside a panel clone is child 1 in the simple theme
                        // and child 2 otherwise.
                        AdColoringPageThumbnail(thumbSprite, filename.Key.Substring(0, filename.Key.Length - 10), categoryPanels[myDesignsCategoryName].transform.GetChild(1).gameObject, true);
                    } else {
                        AdColoringPageThumbnail(thumbSprite, filename.Key.Substring(0, filename.Key.Length - 10), categoryPanels[myDesignsCategoryName].transform.GetChild(2).gameObject, true);
                    }
                }
            }
        }



        coloringPageResources = Resources.LoadAll("ColoringPagesSheet/", typeof(Sprite));

        foreach (KeyValuePair<string, string> categoryColorigpage in SettingsTheme.ColoringPagesInCategory) {
            // Pages whose release day has not been reached are skipped before any sprite lookup.
            if (!isColoringPageStillBlocked(categoryColorigpage.Key)) {
                foreach (UnityEngine.Object ColoringTexture in coloringPageResources) {
                    // Takes the first resource whose name matches the mapping key and that the
                    // screen allows. The break below stops the scan, so a page is added at most
                    // once per mapping entry.
                    if (ColoringTexture.name == categoryColorigpage.Key && IsColoringPageSuitableForDevice(ColoringTexture.name)) {
                        if (isColoringPageNew(ColoringTexture.name)) {
                            if (!categoryPanels.ContainsKey(newColoringPagesCategoryName)) {
                                adCategory(newColoringPagesCategoryName, ColoringTexture as Sprite);
                                // "New" is moved ahead of every category thumbnail already
                                // created, including "My Designs".
                                categoryThumbnails[newColoringPagesCategoryName].transform.SetAsFirstSibling();
                            }
                            if (SettingsTheme.IsSimpleTheme) {
                                AdColoringPageThumbnail(ColoringTexture as Sprite, ColoringTexture.name, categoryPanels[newColoringPagesCategoryName].transform.GetChild(1).gameObject, false);
                            } else {
                                AdColoringPageThumbnail(ColoringTexture as Sprite, ColoringTexture.name, categoryPanels[newColoringPagesCategoryName].transform.GetChild(2).gameObject, false);
                            }
                        } else {
                            if (!categoryPanels.ContainsKey(categoryColorigpage.Value)) {
                                adCategory(categoryColorigpage.Value, ColoringTexture as Sprite);
                            }
                            if (SettingsTheme.IsSimpleTheme) {
                                AdColoringPageThumbnail(ColoringTexture as Sprite, ColoringTexture.name, categoryPanels[categoryColorigpage.Value].transform.GetChild(1).gameObject, false);
                            } else {
                                AdColoringPageThumbnail(ColoringTexture as Sprite, ColoringTexture.name, categoryPanels[categoryColorigpage.Value].transform.GetChild(2).gameObject, false);
                            }
                        }
                        break;
                    }
                }
            }
        }
        // The overview is shown in place of the flat panel, which serves only as the template for
        // the category clones.
        CategoryOverviewPanel.SetActive(true);
        CleanColoringpagePanel.SetActive(false);
        setStatusGalleryButton();
        // Frees Resources assets that are no longer referenced after the full sheet was loaded
        // above.
        Resources.UnloadUnusedAssets();       
    }
    /// <summary>
    /// Creates the overview thumbnail and an inactive page panel for one category. The sprite
    /// passed in is used as the cover.
    /// </summary>
    private void adCategory(string name, Sprite thumbSprite) {
        UnityEngine.Vector3 unitVector = new UnityEngine.Vector3(1f, 1f, 1f);
        int backgroundObjectChildIndex = 0;
        
        categoryThumbnails[name] = Instantiate(CategoryThumbPrefab);
        GameObject background = categoryThumbnails[name].transform.GetChild(backgroundObjectChildIndex).gameObject;        
        background.GetComponent<Image>().sprite = thumbSprite;
        
        categoryThumbnails[name].GetComponent<CategoryThumbnail>().CategoryName = name;
        categoryThumbnails[name].transform.SetParent(CategoryOverviewLayoutGroup.transform);
        
        categoryThumbnails[name].SetActive(true);
        categoryThumbnails[name].GetComponent<RectTransform>().localScale = unitVector;
        if (!SettingsTheme.IsSimpleTheme) {
            // Height follows the sprite's aspect ratio at the panel width. For example, a 600x800
            // sprite at width 500 gives 800/600*500 ≈ 667.
            categoryThumbnails[name].GetComponent<LayoutElement>().minHeight = thumbSprite.rect.height / thumbSprite.rect.width * coloringpagePanelWidth;
        }
        // Each category panel is a clone of CleanColoringpagePanel with the same child layout,
        // which is why callers can index children 1 and 2.
        categoryPanels[name] = Instantiate(CleanColoringpagePanel);
        categoryPanels[name].name = name;
        categoryPanels[name].transform.SetParent(ClearColoringPagesContainer.transform);

        if (SettingsTheme.IsSimpleTheme) {
            // The Vector3 converts to a Vector2 (1,1), giving a one-unit inset on each side. The
            // other theme copies the template's offsets.
            categoryPanels[name].GetComponent<RectTransform>().offsetMax = unitVector;
            categoryPanels[name].GetComponent<RectTransform>().offsetMin = unitVector;            
        } else {
            categoryPanels[name].GetComponent<RectTransform>().offsetMax = CleanColoringpagePanel.GetComponent<RectTransform>().offsetMax;
            categoryPanels[name].GetComponent<RectTransform>().offsetMin = CleanColoringpagePanel.GetComponent<RectTransform>().offsetMin;
        }
        categoryPanels[name].GetComponent<RectTransform>().localScale = unitVector;
        categoryPanels[name].SetActive(false);        
    }

    /// <summary>
    /// Ignored while a category is open. Otherwise the overview tweens to anchor x = -1.2, left of
    /// its parent, over 0.5 s. The category panel starts 1.2 to the right of the visible anchors
    /// and tweens into them.
    /// </summary>
    public void OpenCategory(string name) {
        if (!isCategoryOpen) {
            categoryPanels[name].SetActive(true);
            CategoryOverviewSlider.SetActive(false);
            CategoryOverviewPanel.GetComponent<RectTransform>().DOAnchorMax(new Vector2(-1.2f, categoryPanelVisibleAnchorPositionMax.y), 0.5f);
            CategoryOverviewPanel.GetComponent<RectTransform>().DOAnchorMin(new Vector2(-1.2f, categoryPanelVisibleAnchorPositionMin.y), 0.5f);
            // The start position is set directly, not tweened, so the panel begins off to the
            // right before the slide-in.
            categoryPanels[name].GetComponent<RectTransform>().anchorMax = new Vector2(categoryPanelVisibleAnchorPositionMax.x + 1.2f, categoryPanelVisibleAnchorPositionMax.y);
            categoryPanels[name].GetComponent<RectTransform>().anchorMin = new Vector2(categoryPanelVisibleAnchorPositionMin.x + 1.2f, categoryPanelVisibleAnchorPositionMin.y);
            categoryPanels[name].GetComponent<RectTransform>().DOAnchorMax(categoryPanelVisibleAnchorPositionMax, 0.5f);
            // The back button appears only after the slide-in finishes.
            categoryPanels[name].GetComponent<RectTransform>().DOAnchorMin(categoryPanelVisibleAnchorPositionMin,0.5f).OnComplete(EnableBackButtonOnCategory);

            // Remembered so that GoToCategoryOverview knows which panel to slide back out.
            activeCategory = name;
            isCategoryOpen = true;
        }
    }

    /// <summary>
    /// Reverses OpenCategory. The overview returns to its recorded anchors and the active panel
    /// moves back to x + 1.2. The back button is hidden at once, but the slider comes back only
    /// when the tween completes. The panel itself stays active.
    /// </summary>
    public void GoToCategoryOverview() {
        if (PersistiveSettings.UseCategories == true && isCategoryOpen == true) {
            CategoryOverviewPanel.GetComponent<RectTransform>().DOAnchorMax(categoryPanelVisibleAnchorPositionMax,0.5f).OnComplete(EnableSliderOfCategoryOverview);
            CategoryOverviewPanel.GetComponent<RectTransform>().DOAnchorMin(categoryPanelVisibleAnchorPositionMin, 0.5f);
            categoryPanels[activeCategory].GetComponent<RectTransform>().DOAnchorMax(new Vector2(categoryPanelVisibleAnchorPositionMax.x + 1.2f, categoryPanelVisibleAnchorPositionMax.y), 0.5f);
            categoryPanels[activeCategory].GetComponent<RectTransform>().DOAnchorMin(new Vector2(categoryPanelVisibleAnchorPositionMin.x + 1.2f, categoryPanelVisibleAnchorPositionMin.y), 0.5f);
            DisableBackButtonOnCategory();
            isCategoryOpen = false;
        }
    }

    private void EnableSliderOfCategoryOverview() {
        CategoryOverviewSlider.SetActive(true);
    }
    private void EnableBackButtonOnCategory() {
        BackButton.SetActive(true);
    }
    private void DisableBackButtonOnCategory() {
        BackButton.SetActive(false);
    }

    /// <summary>
    /// Builds the flat list in three passes: created designs newest first, then pages in
    /// SettingsTheme.sortedColoringPages order, then every remaining sprite not yet listed. After
    /// that, one thumbnail is made for each listed sprite.
    /// </summary>
    private void loadColoringPagesInOneList() {
        Debug.Log("LoadColoringPages in Single List");
        //Create pages and sort by date
        foreach (var filename in SaveLoad.Instance.getCreatedColoringpageFileNames().OrderByDescending(p => p.Value)) {
            if (filename.Key.Contains("_thumb")) {
                Texture2D texture = SaveLoad.Instance.GetTextureFromDisk(filename.Key);
                listColoringPageResources.Add(Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
                // Naming the sprite after its file without the 10-character "_thumb.xxx" suffix
                // lets the later Exists check and the thumbnail key use the plain page name.
                listColoringPageResources[listColoringPageResources.Count - 1].name = filename.Key.Substring(0, filename.Key.Length - 10);
            }
        }
        
        coloringPageResources = Resources.LoadAll("ColoringPagesSheet/", typeof(Sprite));
        //sorting coloringPages       
        for (int i = 0; i < SettingsTheme.sortedColoringPages.Length; i++) {
            foreach (UnityEngine.Object ColoringTexture in coloringPageResources) {
                if (ColoringTexture.name == SettingsTheme.sortedColoringPages[i] && IsColoringPageSuitableForDevice(ColoringTexture.name)) {
                   // A page that belongs to a release batch is kept here only when scheduled
                   // release is on. Blocked pages are filtered later, in the thumbnail loop.
                   if(PersistiveSettings.UseScheduledRelease == true || !SettingsTheme.ColoringPagesInBatch.ContainsKey(ColoringTexture.name)) {
                       listColoringPageResources.Add(ColoringTexture as Sprite);
                       break;
                   }
                }
            }          
        }        
        
        foreach (UnityEngine.Object ColoringTexture in coloringPageResources) {
            // On screens shorter than smallScreenHeight, this pass stops once the list holds
            // exactly maxColoringPagesOnSmallScreenHeight entries.
            if (listColoringPageResources.Count == SettingsTheme.maxColoringPagesOnSmallScreenHeight && SettingsTheme.smallScreenHeight > Screen.height) {
                break;
            }
            // The name check keeps pages from the sorted pass out of this pass. Only objects whose
            // exact type is Sprite are taken.
            if (ColoringTexture.GetType() == typeof(Sprite) && !listColoringPageResources.Exists(x => x.name == ColoringTexture.name) && IsColoringPageSuitableForDevice(ColoringTexture.name)) {
                listColoringPageResources.Add(ColoringTexture as Sprite);
            }
        }

        // Index of the thumbnail child that is switched on for batch pages that are still new:
        // child 1 normally and child 2 in the simple theme.
        int backgroundObjectChildIndex = 1;
        if (SettingsTheme.IsSimpleTheme) {
            backgroundObjectChildIndex = 2;
        }
        foreach (Sprite ColoringTexture in listColoringPageResources) {
            if (!isColoringPageStillBlocked(ColoringTexture.name)) {
                // A name that starts with "createdMandala" marks the thumbnail as a user-created
                // design, which gives it a delete button and exempts it from locking.
                AdColoringPageThumbnail(ColoringTexture, ColoringTexture.name, ClearColoringpageLayoutGroup, ColoringTexture.name.StartsWith("createdMandala"));
                if (SettingsTheme.ColoringPagesInBatch.ContainsKey(ColoringTexture.name) && isColoringPageNew(ColoringTexture.name)) {
                    coloringThumbNails[ColoringTexture.name].transform.transform.GetChild(backgroundObjectChildIndex).gameObject.SetActive(true);
                }
            }
        }
        setStatusGalleryButton();
        Resources.UnloadUnusedAssets();
    }

    //ADD thumbnails
    private void AdColoringPageThumbnail(Sprite thumbSprite, string name, GameObject parentObject, bool isCreateMandala){
        UnityEngine.Vector3 unitVector = new UnityEngine.Vector3(1f, 1f, 1f);
        int backgroundObjectChildIndex = 0;
              
        coloringThumbNails[name] = Instantiate(ClearColoringpagePrefab);
        GameObject background = coloringThumbNails[name].transform.GetChild(backgroundObjectChildIndex).gameObject;

        background.GetComponent<Image>().sprite = thumbSprite;


        coloringThumbNails[name].GetComponent<ColoringPageThumbnail>().ColoringPageName = name;
        coloringThumbNails[name].transform.SetParent(parentObject.transform);
        
        coloringThumbNails[name].SetActive(true);
        coloringThumbNails[name].GetComponent<RectTransform>().localScale = unitVector;
        coloringThumbNails[name].GetComponent<ColoringPageThumbnail>().IsCreatedMandala = isCreateMandala;
        if (!SettingsTheme.IsSimpleTheme) {
            coloringThumbNails[name].GetComponent<LayoutElement>().minHeight = thumbSprite.rect.height / thumbSprite.rect.width * coloringpagePanelWidth;
        }
        if (isCreateMandala) {
            coloringThumbNails[name].GetComponent<ColoringPageThumbnail>().SetDeleteButtonForCreatedMandala();
        }
        // Locks are set only when a store mode is active and premium has not been bought. A page
        // is locked unless it is in unlockedColoringPages or is a created design. In other cases
        // IsLocked is left as the prefab has it.
        if (ColoringPageStore.Instance.ActiveStoreMode != StoreMode.None && !ColoringPageStore.Instance.IsPremiumBought) {
            if (Array.IndexOf(SettingsTheme.unlockedColoringPages, name) == -1 && !isCreateMandala) {
                coloringThumbNails[name].GetComponent<ColoringPageThumbnail>().IsLocked = true;
            } else {
                coloringThumbNails[name].GetComponent<ColoringPageThumbnail>().IsLocked = false;
            }
        }
    }

    /// <summary>
    /// Adds a design that the user has just created, reading its "_thumb.jpg" from disk, and places
    /// it first in its list.
    /// </summary>
    public void AdCreatedMandalaToIndex(string name) {
        Texture2D texture = SaveLoad.Instance.GetTextureFromDisk(name + "_thumb.jpg");
        Sprite thumbSprite = Sprite.Create(texture, new UnityEngine.Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        if (PersistiveSettings.UseCategories) {
            if (!categoryPanels.ContainsKey(myDesignsCategoryName)) {
                adCategory(myDesignsCategoryName, thumbSprite);
                // "My Designs" goes to the front, and then "New", if present, is moved in front of
                // it, so the order is New, My Designs, and then the rest.
                categoryThumbnails[myDesignsCategoryName].transform.SetAsFirstSibling();
                if (categoryPanels.ContainsKey(newColoringPagesCategoryName)) {
                    categoryThumbnails[newColoringPagesCategoryName].transform.SetAsFirstSibling();
                }
            } else {
                // If the category already exists, its cover is replaced with the newest design.
                categoryThumbnails[myDesignsCategoryName].transform.GetChild(0).gameObject.GetComponent<Image>().sprite = thumbSprite;
            }
            if (SettingsTheme.IsSimpleTheme) {
                AdColoringPageThumbnail(thumbSprite, name, categoryPanels[myDesignsCategoryName].transform.GetChild(1).gameObject, true);
            }else {
                AdColoringPageThumbnail(thumbSprite, name, categoryPanels[myDesignsCategoryName].transform.GetChild(2).gameObject, true);
            }
            coloringThumbNails[name].transform.SetAsFirstSibling();
        } else {
            AdColoringPageThumbnail(thumbSprite, name, ClearColoringpageLayoutGroup, true);
            coloringThumbNails[name].transform.SetAsFirstSibling();
            // A vertical normalized position of 1 is the top of the list, where the new thumbnail
            // sits.
            CleanColoringPagesScrollRect.verticalNormalizedPosition = 1.0f;
        }
    }

    /// <summary>
    /// Applies the lock state to every registered thumbnail whose name is not in
    /// unlockedColoringPages. Only that list is checked here.
    /// </summary>
    public void LockAllColoringPages(bool locked) {
        foreach (KeyValuePair<string, GameObject> coloringThumb in coloringThumbNails) {
            if (Array.IndexOf(SettingsTheme.unlockedColoringPages, coloringThumb.Key) == -1)              
            {
                coloringThumb.Value.GetComponent<ColoringPageThumbnail>().IsLocked = locked;
            }
        }
    }
    /// <summary>
    /// Blocked means that scheduled release is on, the batch map has more than one entry, the page
    /// is in a batch, and that batch's release day is still ahead. For example, release day 7 with
    /// 3 days since first start gives blocked.
    /// </summary>
    private bool isColoringPageStillBlocked(string name) {
        if (SettingsTheme.ColoringPagesInBatch.Count > 1 && SettingsTheme.ColoringPagesInBatch.ContainsKey(name) &&
            SettingsTheme.DaysBeforeReleaseBatchOffColoringPages[SettingsTheme.ColoringPagesInBatch[name]] > DayTool.Instance.NumberOfDaysSinceFirstStart && PersistiveSettings.UseScheduledRelease) {
            return true;
        } else
            return false;
    }

    /// <summary>
    /// New lasts until the release day plus DaysNewNotifierVisible. For example, with day 7 and 5
    /// visible days, a page is new through day 12. Pages whose release day is still ahead also
    /// count as new.
    /// </summary>
    private bool isColoringPageNew(string name) {
        if (SettingsTheme.ColoringPagesInBatch.ContainsKey(name) &&
    SettingsTheme.DaysBeforeReleaseBatchOffColoringPages[SettingsTheme.ColoringPagesInBatch[name]] + SettingsTheme.DaysNewNotifierVisible >= DayTool.Instance.NumberOfDaysSinceFirstStart && PersistiveSettings.UseScheduledRelease) {
            return true;
        } else
            return false;
    }

    /// <summary>
    /// Every page is allowed on screens taller than smallScreenHeight, or when the unsuited list is
    /// empty. Otherwise a page is allowed only if it is not in that list.
    /// </summary>
    private bool IsColoringPageSuitableForDevice(string filenameColoringPage) {
        if (Screen.height > SettingsTheme.smallScreenHeight || SettingsTheme.notSuitedForSmallScreensColoringPages.Length < 1) {
            return true;
        } else {
            if (Array.IndexOf(SettingsTheme.notSuitedForSmallScreensColoringPages, filenameColoringPage) == -1) {
                return true;
            } else {
                return false;
            }
        }
    }


    public void LoadSavedThumbsAfter() {
        if(!savedDrawingsLoaded) {
            StartCoroutine(LoadSavedThumbs());
        }
    }

    /// <summary>
    /// Builds the saved-drawing gallery. It waits one frame first, plus 1.2 s in the simple theme.
    /// It then adds one thumbnail for each saved file, newest first, and reveals the gallery.
    /// </summary>
    IEnumerator LoadSavedThumbs() {
        yield return 0;

       Debug.Log("Load Saved Coloring Pages");
        if (SettingsTheme.IsSimpleTheme) {
            yield return new WaitForSeconds(1.2f);
        }
        ColoringPageTypes type;
        foreach (var filename in SaveLoad.Instance.getSavedDrawingFileNames().OrderByDescending(p => p.Value)) {
            // The name drops a 10-character suffix such as "_total.jpg".
            coloringName = filename.Key.Substring(0, filename.Key.Length - 10);
            // The type checks run in order, so a name containing both "mystery" and "clear" is
            // typed as a mystery page.
            if (coloringName.Contains("mystery")) {
                type = (ColoringPageTypes.LoadedMysteryPage);
            }else if (coloringName.Contains("clear")) {
                type = (ColoringPageTypes.LoadedClearPage);
            }else if (coloringName.Contains("coloredMandala") || coloringName.Contains("createdMandala")) {
                type = (ColoringPageTypes.ColoredLoadedMandala);
            }else {
                type = (ColoringPageTypes.LoadedColoringPage);
            }
            AdSavedThumb(coloringName, type, false);
        }
        SavedDrawingsScrollBox.SetActive(true);
        LoadingIndicator.SetActive(false);
        if (SettingsTheme.IsSimpleTheme) {
            sliderSavedDrawings.SetActive(true);
        }
        // Waits one more frame before setting the scroll position, so that the newly added
        // children are in place first.
        yield return 1;
        SetScrollrectToBeginning();
        savedDrawingsLoaded = true;
    }
    /// <summary>
    /// Creates one saved-drawing thumbnail from "&lt;name&gt;_total.jpg". If that texture cannot be
    /// read, it returns without creating anything. The type decides which flags are set on
    /// ColoringPageThumbnail.
    /// </summary>
    public void AdSavedThumb(string naam, ColoringPageTypes type, bool addedAfterSave)    {
        currentTexture = SaveLoad.Instance.GetTextureFromDisk(naam + "_total.jpg");
        if (currentTexture == null) {
            return;
        }
        // Clamp wrap mode keeps edge pixels from wrapping across to the opposite side when the
        // image is sampled.
        currentTexture.wrapMode = TextureWrapMode.Clamp;
        currentSprite = Sprite.Create(currentTexture, new UnityEngine.Rect(0, 0, currentTexture.width, currentTexture.height), new Vector2(0.5f, 0.5f));

        savedDrawingThumbnails[naam] = Instantiate(SavedDrawingPrefab);
        ColoringPageThumbnail coloringPageThumb = savedDrawingThumbnails[naam].GetComponent<ColoringPageThumbnail>();
        GameObject background = savedDrawingThumbnails[naam].transform.GetChild(0).gameObject;

        background.GetComponent<Image>().sprite = currentSprite;
        coloringPageThumb.ColoringPageName = naam;
        coloringPageThumb.IsSavedDrawing = true;
        if (type != ColoringPageTypes.CleanClearPage && type != ColoringPageTypes.LoadedClearPage) {
            coloringPageThumb.IsColoringPage = true;
        }
        if (type == ColoringPageTypes.CleanMysteryPage || type == ColoringPageTypes.LoadedMysteryPage) {
            coloringPageThumb.IsMysteryColoringPage = true;
        }
        if (type == ColoringPageTypes.CleanCreatedMandala || type == ColoringPageTypes.CleanLoadedMandala || type == ColoringPageTypes.ColoredLoadedMandala) {
            coloringPageThumb.IsCreatedMandala = true;
        }
        savedDrawingThumbnails[naam].transform.SetParent(SavedDrawingsLayoutGroup.transform);
        savedDrawingThumbnails[naam].SetActive(true);
        savedDrawingThumbnails[naam].GetComponent<RectTransform>().localScale = unitVector;
        if (addedAfterSave) {
            // When the thumbnail comes from a fresh save, Coloring is given this object as its
            // current thumbnail.
            Coloring.Instance.CurrentThumbnailObject = savedDrawingThumbnails[naam];
        }
        if (SettingsTheme.IsSimpleTheme) {
            // The simple theme uses a fixed width of 424. For example, an 800x600 texture gives a
            // height of 600/800*424 = 318. Other themes size the height from the gallery width
            // times 1.1.
            savedDrawingThumbnails[naam].GetComponent<LayoutElement>().minWidth = 424;
            savedDrawingThumbnails[naam].GetComponent<LayoutElement>().minHeight = (float)currentSprite.texture.height / (float)currentSprite.texture.width * 424;
        } else {            
            savedDrawingThumbnails[naam].GetComponent<LayoutElement>().minHeight = (float)currentSprite.texture.height / (float)currentSprite.texture.width * savedPageThumbWidth * 1.1f;
        }
        try {
            // The share button is hidden when no "_share" image exists in any encoding. A failure
            // while checking is only logged, and the thumbnail is kept.
            if (!DrarodexIO.ExistsImage(naam + "_share", DrarodexIO.ImageEncoding.Any)) {
                savedDrawingThumbnails[naam].transform.Find("share").gameObject.SetActive(false);
            }
        } catch (Exception e) {
            Debug.Log("Error diring sharing: " + e.Message);
        }
    }

    /// <summary>
    /// The name must already have a saved thumbnail entry, or the dictionary lookup throws.
    /// </summary>
    public void SetAsFirstInSavedScrollrect(string naam) {
        savedDrawingThumbnails[naam].transform.SetAsFirstSibling();
    }

    public void SetScrollrectToBeginning() {
        SavedDraweingsScrollRect.verticalNormalizedPosition = 1.0f;
    }

    //Call from saved item via inspect event    
    public void DeleteSavedDrawingFromGallery() {
        string coloringName = ColoringPageThumbnail.activeThumbnail.ColoringPageName;
        DrarodexIO.Delete( coloringName+ "_clean.png");
        DrarodexIO.Delete(coloringName + "_total.png");
        DrarodexIO.Delete(coloringName + "_total.jpg");
        DrarodexIO.Delete(coloringName + "_share.png");
        DrarodexIO.Delete(coloringName + "_share.jpg");
        DrarodexIO.Delete(coloringName + "_thumb.jpg");
        DrarodexIO.Delete(coloringName + "_thumb.png");
        DrarodexIO.Delete(coloringName + ".xml");
        DrarodexIO.Delete(coloringName + "_text.xml");
        ColoringPageThumbnail.activeThumbnail.gameObject.SetActive(false);
        setStatusGalleryButton();
        // Changes the scroll value slightly, for example 0.5 to 0.5015 or 0 to 0.001, so the
        // scroll rect always gets a different position after an entry is hidden.
        SavedDraweingsScrollRect.verticalNormalizedPosition = SavedDraweingsScrollRect.verticalNormalizedPosition * 1.001f + 0.001f;
    }

    /// <summary>
    /// Deletes only the active design's thumb files. Any exception is swallowed, and if a delete
    /// throws, the thumbnail stays visible.
    /// </summary>
    public void RemoveCreatedMandalaFromGallery() {
        try {
            DrarodexIO.Delete(ColoringPageThumbnail.activeThumbnail.ColoringPageName + "_thumb.png");
            DrarodexIO.Delete(ColoringPageThumbnail.activeThumbnail.ColoringPageName + "_thumb.jpg");
            ColoringPageThumbnail.activeThumbnail.gameObject.SetActive(false);
        } catch {
        }
    }

    /// <summary>
    /// The gallery button is active exactly when at least one "_total" file exists anywhere under
    /// the storage root. A null result counts as none.
    /// </summary>
    private static void setStatusGalleryButton() {
        String[] filesList = DrarodexIO.GetFilesList("/", "*_total.*", System.IO.SearchOption.AllDirectories);
        WindowManager.instance.MakeGalleryButtonActive(filesList != null && filesList.Length != 0);
    }
}
