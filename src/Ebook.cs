/*
 * Runs the ebook purchase flow as a small status machine saved in PlayerPrefs. IapStore's connect
 * and purchase callbacks decide whether the buy options are shown and move the status to
 * PaymentSucces. The email popup then calls HandleValidEmailAdress, and a coroutine sends the
 * address to a web service whose reply sets the final status and the download id. The status and
 * the email address survive restarts because their setters write to PlayerPrefs and Awake reads
 * them back.
 */
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class to control the ebook and the purchase of it
/// this class also immidiatly validats if the user has already bought the ebook.
/// </summary>
public class Ebook : Singleton<Ebook>
{
    /// <summary>
    /// the price as string.
    /// </summary>
    [SerializeField]
    private Text ebookPrice = null;

    /// <summary>
    /// the input for the email address.
    /// </summary>
    [SerializeField]
    private Text emailAdresTextfield = null;

    /// <summary>
    /// page with the link to the promo.
    /// </summary>
    [SerializeField]
    private GameObject ebookPromoIndexButton;

    /// <summary>
    /// the emailadres saved in playerprefs already.
    /// </summary>
    private string emailAdres = "";

    /// <summary>
    /// the email adress stored if the previous one the customer entered still exists.
    /// </summary>
    private string oldEmailAdres = "";

    /// <summary>
    /// ID to get the download.
    /// </summary>
    private string downloadID = "";

    /// <summary>
    /// is the ebook available for purchase right now.
    /// based on e-book pricetext.
    /// </summary>
    private bool ebookAvailableForPurchase;

    /// <summary>
    /// whether the ebook can be bought right now.
    /// </summary>
    public bool EbookAvailableForPurchase {get {return ebookAvailableForPurchase;}}

    /// <summary>
    /// ebook enum that indicates what the current status of ebook buying session is.
    /// </summary>
    private EbookPurchaseStatus currentStatus;

    /// <summary>
    /// Accessor and mutator for current status that automaticly writes the updated status to playerpref.
    /// </summary>
    public EbookPurchaseStatus CurrentStatus
    {
        get {return currentStatus;}
        set
        {
            currentStatus = value;
            // Stored as the enum member name, which Awake parses back with Enum.Parse.
            PlayerPrefs.SetString("CurrentEbookStatus",currentStatus.ToString());
        }
    }

    /// <summary>
    /// mutator and accessor for the email adres variable
    /// mutator writes the new email adres to playerpref.
    /// </summary>
    public string EmailAdres
    {
        get {return emailAdres;}
        set
        {
            emailAdres = value;
            PlayerPrefs.SetString("emailadres",emailAdres);
        }
    }

    /// <summary>
    /// necessary to set the current purchase status to new user when ther is no playerpref.
    /// and otherwise sets it to the save player pref form the player
    /// the same goes for the players email adress.
    /// </summary>
    private void Awake()
    {
        //get the current status of the ebook.
        if(PlayerPrefs.GetString("CurrentEbookStatus") != "")
        {
            //parse string to enum
            currentStatus = (EbookPurchaseStatus)System.Enum.Parse(typeof(EbookPurchaseStatus),PlayerPrefs.GetString("CurrentEbookStatus"));
        }
        else
        {
            // With no saved status, the flow starts from BaseState; the email field keeps its
            // empty default when none is saved.
            currentStatus = EbookPurchaseStatus.BaseState;
        }

        //restore email adress if it has one saved
        if(PlayerPrefs.GetString("emailadres") != "")
        {
            emailAdres = PlayerPrefs.GetString("emailadres");
        }
    }

    /// <summary>
    /// for testing purposes.
    /// </summary>
    /// <param name="status">what you want your status to be.</param>
    public void testSetStatus(string status)
    {
        // Goes through CurrentStatus so the forced value is also persisted; a name that is not an
        // EbookPurchaseStatus member makes Enum.Parse throw.
        CurrentStatus = (EbookPurchaseStatus)System.Enum.Parse(typeof(EbookPurchaseStatus),status);
    }

    /// <summary>
    /// When the In app purchase calss has connected to the store this method gets called.
    /// sets the promo button active when availabel in the iap store.
    /// </summary>
    /// <param name="isSuccess"></param>
    public void OnConnectFinished(bool isSuccess)
    {
        //if ebook is already purchased or if we cant load the product then we cant buy so it is unavailable.
        if(!isSuccess || Singleton<IapStore>.Instance.IsProductPurchased("ebook1") || !SettingsTheme.IsEbookAvailable)
        {
            // Buying is hidden when the store failed to connect, when the ebook1 receipt already
            // exists, or when the theme has no ebook.
            enableEbookBuyingOptions(false);
        }
        else
        {
            enableEbookBuyingOptions(true);
            // The price comes from the store metadata, or is an empty string if the store does not
            // know the product.
            ebookPrice.text = Singleton<IapStore>.Instance.GetLocalizedPrice("ebook1");
        }

        //if currently is in the purchasing stage and the product is already purchased.
        if(CurrentStatus == EbookPurchaseStatus.PushedBuy && Singleton<IapStore>.Instance.IsProductPurchased("ebook1"))
        {
            // BuyEbook persists PushedBuy, so if the store later reports a receipt while the
            // status is still PushedBuy, the payment counts as done and the email popup opens
            // unless it is already showing.
            CurrentStatus = EbookPurchaseStatus.PaymentSucces;

            if(PopupScreen.CurrentlyOpenPopup != PopupType.GetEmail)
             PopupManager.instance.OpenPopup(PopupType.GetEmail);
        }
    }

    /// <summary>
    /// hide or show buttons that let the user buy the ebook.
    /// </summary>
    /// <param name = "available">wether to show the buy options.</param>
    public void enableEbookBuyingOptions(bool available)
    {
        ebookAvailableForPurchase = available;
        // Runs after the flag is updated, so the index promo buttons are refreshed after the new
        // value is set.
        WindowManager.instance.SetIndexPromoButtons();

        if(!available)
        {
            // When buying is unavailable, the ebook promo is also dropped from the promos that can
            // be offered.
            PopupManager.instance.RemovePromoFromAvailableList(PopupType.EbookPromo);
        }
    }

    /// <summary>
    /// Method to call when the user requests to buy the ebook in game.
    /// sets the currentstatus to pushed buy and then opens the store with the ebook id.
    /// </summary>
    public void BuyEbook()
    {
        if(Singleton<IapStore>.Instance.IsStoreAvailable())
        {
            // Set before the store opens, so if no purchase callback arrives, a later successful
            // connect can still detect the pending purchase.
            CurrentStatus = EbookPurchaseStatus.PushedBuy;
            Singleton<IapStore>.Instance.PurchaseProduct("ebook1");
        }
        else
        {
            // With no controller or no internet, the purchase is never started.
            PopupManager.instance.ShowNotification("The Store is not available. Please try at another moment.");
        }
    }

    /// <summary>
    /// Event to handle when the IAP class reports that the ebook is purchased succesfully.
    /// sets the state too succes and shows the mail collect popup.
    /// </summary>
    /// <param name="isSuccess">wether the payment succeeded.</param>
    /// <param name="productID">the product purchased for comparison to ebook.</param>
    public void OnPurchaseFinished(string productID, bool isSuccess)
    {
        // IapStore sends every product through the same delegate, so only ebook1 results are
        // handled here and other ids are ignored.
        if(productID == "ebook1" && isSuccess)
        {
            CurrentStatus = EbookPurchaseStatus.PaymentSucces;
            PopupManager.instance.OpenPopup(PopupType.GetEmail);
            // After payment, the ebook promo is marked as not to be asked again.
            PopupManager.instance.SetDontAsk(PopupType.EbookPromo);
        }
        else if(productID == "ebook1")
        {
            PopupManager.instance.ShowNotification("Something went wrong. Please try again.");
            // A failed ebook result returns the flow to BaseState so the user can buy again.
            CurrentStatus = EbookPurchaseStatus.BaseState;
        }
    }

    /// <summary>
    /// Function to fire when popup detects a valid email adress.
    /// </summary>
    public void HandleValidEmailAdress()
    {
        //made it further than entered email.
        CurrentStatus = EbookPurchaseStatus.MailAdresCollected;

        // A stored address longer than two characters counts as a previous entry and is kept in
        // oldEmailAdres, so the service can receive it as prevEmail; otherwise this is the first
        // address and the promo is also marked as not to be asked again.
        if(EmailAdres.Length > 2)
        {
            oldEmailAdres = EmailAdres;
            EmailAdres = emailAdresTextfield.text;
            StartCoroutine(CallWebserviceSendEmail());
        }
        else
        {
            EmailAdres = emailAdresTextfield.text;
            StartCoroutine(CallWebserviceSendEmail());
            PopupManager.instance.SetDontAsk(PopupType.EbookPromo);
        }
    }

    /// <summary>
    /// ienumerator to call the webservice when an email adress is collected.
    /// sends email adres and other necessary information
    /// </summary>
    public IEnumerator CallWebserviceSendEmail()
    {
        //convert to base64 to send save through http get
        string encoded = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(EmailAdres));
        string oldEncoded = "";

        if(oldEmailAdres.Length > 2)
        {
            oldEncoded = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(oldEmailAdres));
        }

        // Both addresses are sent Base64-encoded as query parameters, together with the theme's
        // ebook id.
        string serverPath = "https://ws.ebookservice.example/ebooks/ebook.php" + "?link=1" + "&email=" + encoded + "&language=en" + "&bookid=" + SettingsTheme.EbookID;

        if(oldEmailAdres.Length > 2)
            serverPath += "&prevEmail=" + oldEncoded;

        WWW www = new WWW(serverPath);

        // Waits for the request to finish before the reply is read.
        yield return www;

        // Cleared once the request has finished, so the previous address goes out with this one
        // request only.
        oldEmailAdres = "";

        //the output of the webservice is comma seperated. first the result int then the order id.
        string[] ans = www.text.Split(',');

        int sendResult;
        // A non-numeric first field leaves sendResult at 0, which matches no branch below and
        // leaves the status at MailAdresCollected.
        int.TryParse(ans[0],out sendResult);

        // The second field is kept as the order id that DownloadEbook appends to the download
        // address.
        downloadID = ans[1];

        //handle results. different amounts of accepted email adresses.
        //1 is valid email adress; 2 is valid email but from suspicious hoster.
        // 3 is already sent and bought, so no need to sen d another email.
        if(sendResult == 1 | sendResult == 2)//send mail
        {
            PopupManager.instance.ShowSendMailNotification(EmailAdres);
            // Results 1 and 2 both count as a sent mail; the non-short-circuit | simply evaluates
            // both comparisons.
            CurrentStatus = EbookPurchaseStatus.EmailSent;
        }
        else if(sendResult == 3)//send user back to his mail
        {
            CurrentStatus = EbookPurchaseStatus.BookDownloaded;
        }
        
    }

    /// <summary>
    /// opens the download page of the ebook when a download id is known.
    /// </summary>
    public void DownloadEbook()
    {
        // Without an order id from the web service, there is nothing to open.
        if(downloadID == "")
            return;

        Application.OpenURL("http://download.ebookservice.example/ebook.php?order=" + downloadID);
    }
}
