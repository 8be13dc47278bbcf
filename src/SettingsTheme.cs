/*
 * Holds fixed build settings as static fields read through getters: package name and store URLs,
 * the localized app name, ad identifiers, premium and category switches, and lists of coloring
 * page names. Most values are set by initializers and never change here. A scene instance fills in
 * the rest: Awake picks the app name from the system language, and Start builds the market URL and
 * can show two scene objects. Reading AppName or AppMarketUrl before such an instance has run
 * gives the empty name or null.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.SceneManagement;


public class SettingsTheme : MonoBehaviour
{
    //STATIC PROPERTIES
    private static string packageName = "com.coloring.fishdolphins";
    public static string PackageName { get { return packageName; } }

    /// <summary>
    /// Assigned only by its initializer and given no setter, so IsSimpleTheme always reads false.
    /// </summary>
    private static bool isSimpleTheme = false;
    public static bool IsSimpleTheme { get { return isSimpleTheme; } }

    /// <summary>
    /// A static switch that only Start checks; vanes and boy are inspector references that are
    /// activated when it is true and otherwise left as the scene has them.
    /// </summary>
    public static bool useVanesBoy = false;
    public GameObject vanes;
    public GameObject boy;

    //static appmarketURL
    private static string appMarketUrl;
    /// <summary>
    /// Static initializers run in textual order, so packageName is already set when this URL is
    /// built; if this field came before packageName, the package part would be empty.
    /// </summary>
    private static string appHttpUrl = "http://appstore.kidsapps.example/?app=" + packageName;

    public static string AppMarketUrl { get { return appMarketUrl; } }
    public static string AppHttpUrl { get { return appHttpUrl; } }


    //app name
    private static string appName = "";
    public static string AppName { get { return appName; } }

    //ebook
    private static int ebookID = 1;
    public static int EbookID { get { return ebookID; } }
    private static bool isEbookAvailable = false;
    public static bool IsEbookAvailable { get { return isEbookAvailable; } }

    private static bool useComplexColorbar = false;
    public static bool UseComplexColorbar { get { return useComplexColorbar; } }

    //premium
    private static float premiumAfterDay = 38000f;
    private static StoreMode usedStoreMode = StoreMode.AddsOnly;
    /// <summary>
    /// The getter returns this list itself, so a caller that adds or removes a language changes it
    /// for every later reader.
    /// </summary>
    private static List<SystemLanguage> premiumLanguageFilter = new List<SystemLanguage>
    {
        SystemLanguage.English,
        SystemLanguage.Dutch,
    };

    public static float PremiumAfterDay { get { return premiumAfterDay; } }
    public static StoreMode UsedStoreMode { get { return usedStoreMode; } }
    public static List<SystemLanguage> PremiumLanguageFilter
    {
        get
        {
            return premiumLanguageFilter;
        }
    }

    //adin cube
    private static string adinCubeID = "YOUR_ADINCUBE_APP_ID";
    public static string AdinCubeID
    {
        get
        {
            return adinCubeID;
        }
    }


    private static bool useSuperAwesome = true;
    private static int superAwesomeSmallBannerID = 30040;
    private static int superAwesomeLargeBannerID = 30041;
    private static int superAwesomeSmallInterstitialID = 30042;
    private static int superAwesomeLargeInterstitialID = 30043;
    private static int superAwesomeVideoID = 32836;
    public static bool UseSuperAwesome
    {
        get
        {
            return useSuperAwesome;
        }
    }
    public static int SuperAwesomeSmallBannerID
    {
        get
        {
            return superAwesomeSmallBannerID;
        }
    }
    public static int SuperAwesomeLargeBannerID
    {
        get
        {
            return superAwesomeLargeBannerID;
        }
    }
    public static int SuperAwesomeSmallInterstitialID
    {
        get
        {
            return superAwesomeSmallInterstitialID;
        }
    }

    public static int SuperAwesomeLargeInterstitialID
    {
        get
        {
            return superAwesomeLargeInterstitialID;
        }
    }

    public static int SuperAwesomeVideoID
    {
        get
        {
            return superAwesomeVideoID;
        }
    }

    //admob and other extra
    private static bool showBanner = true;
    /// <summary>
    /// Unlike most settings here these are public mutable fields, so other code can replace the
    /// identifiers at run time.
    /// </summary>
    public static string AdmobBannerID = "YOUR_ADMOB_BANNER_ID";
    public static string AdmobInterstitialID = "YOUR_ADMOB_INTERSTITIAL_ID";
    private static bool doShowZoomExplain = false;
    private static bool doCollectAnalytics = false;
    public static bool ShowBanner { get { return showBanner; } }
    public static bool DoShowZoomExplain { get { return doShowZoomExplain; } }
    public static bool DoCollectAnalytics { get { return doCollectAnalytics; } }

    //different screen dimensions
    public static int smallScreenHeight = 900;
    public static int maxColoringPagesOnSmallScreenHeight = 59;

    //ordering in gallery
    public static string[] sortedColoringPages = new string[] { "Fish_dolphins_2", "Fish_dolphins_3", "Fish_dolphins_6", "Dolphin_Ixbera_1", "Dolphin_Ixbera_10", "Dolphin_Ixbera_2", "Dolphin_Ixbera_3", "Dolphin_Ixbera_4", "Dolphin_Ixbera_5", "Fish_fish_2", "Fish_fish_7", "Fish_octopus_7", "Fish_seahorse_4", "Mermaids_Fantasy_Mermaids_1", "Mermaids_Fantasy_Mermaids_5", "Mermaid_Torvizo_1", "Mermaid_Torvizo_2", "Mermaid_Torvizo_3", "Fish_sharks_3", "Fish_sharks_8" };

    //categories
    private static bool useCategories = false;
    public static bool UseCategories
    {
        // Both conditions must hold, so with useCategories false this is false on every screen.
        // With it true, a screen exactly 900 pixels tall still counts as small, because the test
        // is strictly greater than.
        get { return Screen.height > smallScreenHeight && useCategories; }
    }
    public static float useCategoriesSteeredByRemoteSettingsAfterDay = 885;
    public static Dictionary<string, string> ColoringPagesInCategory = new Dictionary<string, string>();
    public static string[] unlockedColoringPages = new string[] { };
    public static string[] notSuitedForSmallScreensColoringPages = new string[] { "Dolphin_Ixbera_1", "Dolphin_Ixbera_10", "Dolphin_Ixbera_2", "Dolphin_Ixbera_3", "Dolphin_Ixbera_4", "Dolphin_Ixbera_5", "Dolphin_Ixbera_6", "Dolphin_Ixbera_7", "Dolphin_Ixbera_8", "Dolphin_Ixbera_9", "Mermaid_Torvizo_1", "Mermaid_Torvizo_2", "Mermaid_Torvizo_3", "Mermaid_Torvizo_4", "princess_adult_torvizo_3", "princess_adult_torvizo_4", "princess_adult_torvizo_6", "princess_adult_torvizo_7", "princess_adult_torvizo_8" };

    //remote config constructions
    public static Dictionary<int, int> DaysBeforeReleaseBatchOffColoringPages = new Dictionary<int, int>();
    public static Dictionary<string, int> ColoringPagesInBatch = new Dictionary<string, int>();
    public static int DaysNewNotifierVisible = 2;

    void Start()
    {
        //create app market url
        appMarketUrl = "market://details?id=" + packageName;

        if (useVanesBoy)
        {
            vanes.SetActive(true);
            boy.SetActive(true);
        }
    }

    void Awake()
    {
        // Any language without a case, English included, falls to the default name. Only the
        // language reported when Awake runs is used.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Dutch:
                appName = "Vissen en dolfijnen";
                break;
            case SystemLanguage.German:
                appName = "Fisch & Delfine";
                break;
            case SystemLanguage.French:
                appName = "Poissons et les dauphins";
                break;
            case SystemLanguage.Portuguese:
                appName = "Peixes e golfinhos";
                break;
            case SystemLanguage.Spanish:
                appName = "Pescado y delfines";
                break;
            case SystemLanguage.Italian:
                appName = "Pesci e delfini";
                break;
            case SystemLanguage.Russian:
                appName = "Рыба и дельфины";
                break;
            case SystemLanguage.Chinese:
                appName = "鱼和海豚";
                break;
            default:
                appName = "Fish & Dolphins";
                break;
        }
    }

    public void LoadAndOrderColoringThumbnails()
    {

    }

    /// <summary>
    /// Public and serialized, so a value set in the scene inspector replaces this ten-slot default
    /// when the component loads.
    /// </summary>
    public Sprite[] ColoringPageSort = new Sprite[10];

    void Update()
    {

    }
}
