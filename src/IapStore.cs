/*
 * Connects to the store through Unity IAP and turns its callbacks into two multicast delegates,
 * one for initialization and one for finished purchases. Both its own premium handlers and Ebook
 * subscribe to these delegates. Start begins the connection only when the device reports internet;
 * otherwise it hides the no-ads button. Once connected, an existing receipt for noads or for any
 * of the three subscription ids removes ads, and a new purchase of one of them reaches the same
 * HandleNoAdsSuccesfullyBought through ProcessPurchase. The query and purchase wrappers return
 * false or an empty string, or do nothing, while no controller exists.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// class to handle everything regarding in building purchasing for:
/// 1. no add's version
/// 2. e-book
/// reason why it is called IAP store and is initiated on coloringpage index is because otherwise the e-book will
/// appear again in the app if they purchased it through a shortcut.
/// </summary>
public class IapStore : Singleton<IapStore>, IStoreListener
{
    /// <summary>
    /// delegate to either disable the no ads button if not available or remove it.
    /// </summary>
    public delegate void onStoreInitDoneDelegate(bool isSuccess);

    /// <summary>
    /// delegate for when the store purchasing is dont and the handlers can
    /// determine what to do with this result.
    /// </summary>
    ///<param name="productID">the product that was bought.</param>
    ///<param name="isSuccess">wether the item was bought succesfully.</param>
    public delegate void onPurchaseFinishedDelegate(string productID,bool isSuccess);

    /// <summary>
    /// product ID for removing all advertisements
    /// </summary>
    public const string NoAdsID = "noads";

    /// <summary>
    /// The three subscription ids are treated exactly like noads: any of them counts as premium in
    /// both handlers below.
    /// </summary>
    public const string YearlySubscriptionID = "yearly";
    public const string MonthlySubscriptionID = "monthly";
    public const string WeeklySubscriptionID = "weekly";

    /// <summary>
    /// the controller for the store is the main component for a running connection.
    /// </summary>
    private IStoreController controller;

    /// <summary>
    /// the saver of the storecontroller running in the background.
    /// </summary>
    private IExtensionProvider extensions;

    /// <summary>
    /// Filled in by initIAP before UnityPurchasing.Initialize, so the callbacks below invoke it
    /// only after subscribers exist.
    /// </summary>
    public onStoreInitDoneDelegate OnStoreInitDone;

    public onPurchaseFinishedDelegate OnPurchaseFinished;

    [SerializeField]
    private GameObject noAdsButton = null;

    /// <summary>
    /// if there is internet tries to start purchasing. if no internet hides the button
    /// </summary>
    private void Start()
    {
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            noAdsButton.SetActive(false);
        }
        else
        {
            StartCoroutine(initIAP());
        }
    }

    public IEnumerator initIAP()
    {
        // Yields one frame before subscribing and building, so the rest runs on the next frame
        // rather than inside Start.
        yield return 1;

        // Handlers run in subscription order, so the premium handler sees each result before Ebook
        // does.
        OnPurchaseFinished += handlePremiumPurchaseDone;
        OnPurchaseFinished += Singleton<Ebook>.Instance.OnPurchaseFinished;

        OnStoreInitDone += handlePremiumStoreInitDone;
        OnStoreInitDone += Singleton<Ebook>.Instance.OnConnectFinished;

        //initialize the builder for when IAP is possible
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //add new purchasable products.
        builder.AddProduct(NoAdsID,ProductType.NonConsumable);

        // All four ads-related products are registered as non-consumable, so their receipts stay
        // visible to IsProductPurchased.
        builder.AddProduct(YearlySubscriptionID, ProductType.NonConsumable);
        builder.AddProduct(MonthlySubscriptionID, ProductType.NonConsumable);
        builder.AddProduct(WeeklySubscriptionID, ProductType.NonConsumable);

        //add e-book product when applicaple
        if(SettingsTheme.IsEbookAvailable)
        {
            // ebook1 is registered only for themes that offer an ebook, matching
            // Ebook.OnConnectFinished, which hides its buy options in the other themes.
            builder.AddProduct("ebook1",ProductType.NonConsumable);
        }

        //start the actual connecting to the store through above variables.
        UnityPurchasing.Initialize(this,builder);
    }

    /// <summary>
    /// saves the settings and controller when succesfuly connected to a store.
    /// calls delegate to send to other classes that they succesfully connected.
    /// </summary>
    /// <param name="controller">provides the purchaseProduct</param>
    /// <param name="extensions">other stuff that we dont need</param>
    public void OnInitialized(IStoreController controller,IExtensionProvider extensions)
    {
        this.controller = controller;
        this.extensions = extensions;

        // Both fields are set before the delegate fires, so subscribers can already query
        // purchases and prices.
        OnStoreInitDone(true);
        Debug.Log("Unity IAP: Store Init Done ");
    }

    /// <summary>
    /// when connecting fails send the delegate that connecting failed to children that need it.
    /// </summary>
    /// <param name="error">not used but necessary for IStoreListener</param>
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Subscribers receive false, which hides the no-ads button and the ebook buy options.
        OnStoreInitDone(false);
    }

    /// <summary>
    /// method for implementing the IStoreListener interface on successfull get of the iap.
    /// </summary>
    /// <param name="e">returns a product.</param>
    /// <returns>PurchaseProcessingResult, when sucessful completed calls call succesfull from store.</returns>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Every processed purchase is reported to subscribers as successful, together with its
        // product id.
        OnPurchaseFinished(e.purchasedProduct.definition.id,true);

        // Complete tells Unity IAP that the purchase is finished and does not need to be delivered
        // again.
        return PurchaseProcessingResult.Complete;
    }

    /// <summary>
    /// if the store call failed just save nothing and close the purchasing window.
    /// </summary>
    /// <param name="i">unused, but the product you tried to purchase.</param>
    /// <param name="p">unused but the reason you couldnt.</param>
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
    }

    /// <summary>
    /// when coloring page index is loaded check if the no ads have been bought
    /// then remove banners and hide the buy button.
    /// </summary>
    public bool IsProductPurchased(string productID)
    {
        // Before the store connects there is no controller, so every product counts as not
        // purchased.
        if(controller == null)
            return false;

        // A product counts as bought only if it is registered, has a receipt string, and
        // hasReceipt is true.
        return controller.products.WithID(productID) != null &&
        controller.products.WithID(productID).receipt != null &&
        controller.products.WithID(productID).hasReceipt;
    }

    /// <summary>
    /// you cannot make iap purchases if you have no internet.
    /// or if the player is not connected to the store.
    /// </summary>
    /// <returns>wether the user can make purchases from the store.</returns>
    public bool IsStoreAvailable()
    {
        // Requires both a connected controller and some reported network reachability.
        return controller!= null && Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// get the local price for products inside of the store.
    /// </summary>
    /// <param name="productID">which product to get price of.</param>
    /// <returns></returns>
    public string GetLocalizedPrice(string productID)
    {
        if(controller != null && controller.products.WithID(productID) != null)
        {
            return controller.products.WithID(productID).metadata.localizedPriceString;
        }

        // An unknown product or a missing controller gives an empty price string, which Ebook
        // writes straight into its label.
        return "";
    }

    /// <summary>
    /// api wrapper for unity iap purchase product.
    /// </summary>
    public void PurchaseProduct(string id)
    {
        // Purchases requested before the store connects are dropped without notice.
        if (controller!=null)
            controller.InitiatePurchase(id);
    }

    /// <summary>
    /// simple way to call all necessary steps if the no ads button is clicked.
    /// if on iphone, simple theme, or subscription button is default no ads button,
    /// shows IAP popup.
    /// </summary>
    public void IndexNoAdsClicked()
    {
        // On iPhone, in the simple theme, or when the coloring page store is in subscription mode,
        // the IAP popup lets the user choose; otherwise noads is bought directly.
        if(Application.platform == RuntimePlatform.IPhonePlayer
        || SettingsTheme.IsSimpleTheme
        || Singleton<ColoringPageStore>.Instance.ActiveStoreMode == StoreMode.Subscription)
        {
            PopupManager.instance.ShowIAPPopup(true);
        }
        else
        {
            PurchaseProduct(NoAdsID);
        }
    }

    /// <summary>
    /// shows the waiting for IAP popup incase of iphone and purchases no add's product.
    /// </summary>
    public void PurchaseNoAds()
    {
        // Only iPhone shows a waiting popup before the purchase starts.
        if(Application.platform == RuntimePlatform.IPhonePlayer)
            PopupManager.instance.WaitForIAP(true);

        PurchaseProduct(NoAdsID);
    }

    /// <summary>
    /// This method gets called when an iap purchase was sucesfull.
    /// or when the IAP is already bought and the IAP class is checking
    /// if any things were purcahsed in the past.
    /// 
    /// it checks which of the following items it is, and if it is one
    /// calls the HandleNoAdsSuccesfullyBought method that handles the removeal
    /// </summary>
    private void handlePremiumPurchaseDone(string productID,bool isSuccess)
    {
        // && binds tighter than ||, so this is true when isSuccess holds for any of the four
        // ads-related ids.
        if(productID == NoAdsID && isSuccess
        || productID == WeeklySubscriptionID && isSuccess
        || productID == YearlySubscriptionID && isSuccess
        || productID == MonthlySubscriptionID && isSuccess)
        {
            HandleNoAdsSuccesfullyBought();
        }
    }

    /// <summary>
    /// depending on the if the IAP class connected to the store this method is first called.
    /// then we need to disable the noads button if we cant connect.
    /// otherwwise start the check if it is bought.
    /// </summary>
    /// <param name="isSuccess">wether pruchasing store connection succesful.</param>
    private void handlePremiumStoreInitDone(bool isSuccess)
    {
        if(isSuccess)
        {
            // Checks existing receipts, so premium bought earlier takes effect as soon as the
            // store connects.
            if(IsProductPurchased(NoAdsID) || IsProductPurchased(WeeklySubscriptionID) || IsProductPurchased(YearlySubscriptionID) || IsProductPurchased(MonthlySubscriptionID))
            {
                HandleNoAdsSuccesfullyBought();
            }
            else
            {
                // Without premium, the store prices are shown and premium is marked as not bought.
                Singleton<ColoringPageStore>.Instance.SetPricesInGui();
                Singleton<ColoringPageStore>.Instance.setPremiumBought(false);
            }
        }
        else
        {
            // A failed connection only hides the no-ads button here; Ebook handles the same result
            // separately.
            noAdsButton.SetActive(false);
        }
    }

    /// <summary>
    /// This is called when I have recieved a succesful purchase, or when the iap connect
    /// method detects that the premium noads has been purchased, it removes all traces
    /// from the user to be able to buy noads and removes the ads for the user
    /// and removes the buy button.
    /// </summary>
    public void HandleNoAdsSuccesfullyBought()
    {
        // Stops future ads, removes the current ones, marks premium as bought, hides the buy
        // button and closes the IAP popup.
        Singleton<AdvertisingManager>.Instance.ShowAds = false;
        Singleton<AdvertisingManager>.Instance.RemoveAllAds();
        Singleton<ColoringPageStore>.Instance.setPremiumBought(true);

        noAdsButton.SetActive(false);

        PopupManager.instance.ShowIAPPopup(false);
    }

    /// <summary>
    /// sets the no ads purchased as succesfully.
    /// </summary>
    public void testSetNoAds()
    {
        HandleNoAdsSuccesfullyBought();
    }

    /// <summary>
    /// deletes all player prefs.
    /// </summary>
    public void testDeleteNoadsPlayerPrefs()
    {
        // Deletes every PlayerPrefs key, including the ebook status and email address saved by
        // Ebook, not only the no-ads data.
        PlayerPrefs.DeleteAll();
    }
}
