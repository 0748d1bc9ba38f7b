/*
 * Bridges the game's purchase calls to the Amazon billing plugin's singleton manager and reports
 * the results back through events. Callers run Initialize to subscribe to the manager's responses,
 * then InitInapps to map game keys to SKUs through PluginManager local parameters and start the
 * manager. Product data arrives in OnItemDataReceived, which builds the key-to-product table and
 * requests purchase updates. Every SKU in a purchase or update response is mapped back to a game
 * key, and each granted key is stored as a PlayerPrefs flag under its FastHash, which
 * IsInappBought, UnlockInapp and DisableInappUnlocking read and write. Two in-progress flags tell
 * the pause and restore handling whether a store request is outstanding.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Globalization;
using UnityEngine;
using PM;
using PM.Utils;

public class AmazonIAPProvider : MonoBehaviour
{
    /// <summary>
    /// Cleared by every purchase result path; while it or restoreInProgress is set, pausing the app
    /// raises FalseBackFromBackgroundEvent.
    /// </summary>
    private bool purchaseInProgress = false;
    /// <summary>
    /// Set by RestoreInapps and cleared by RestoreSuccessfull or RestoreFail; it decides whether a
    /// purchase-updates response also finishes a restore.
    /// </summary>
    private bool restoreInProgress = false;
    public event AdActionString PurchaseSucesfullEvent;
    public event AdActionString PurchaseFailEvent;
    public event AdAction RestoreInappsSuccessfullEvent;
    public event AdAction RestoreInappsFailEvent;
    public event AdAction FalseBackFromBackgroundEvent;

     /// <summary>
     /// Re-raises a store-state notification to subscribers; as in the other On* helpers, the null
     /// check lets it run with no listeners attached.
     /// </summary>
     public void StoreIsOpen(string appid)
    {
        if (StoreIsOpenEvent != null)
        {
            StoreIsOpenEvent(appid);
        }
    }

    public void StoreFailToOpen(string appid)
    {
        if (StoreFailToOpenEvent != null)
        {
            StoreFailToOpenEvent(appid);
        }
    }

    public void StoreWasClosed(string appid)
    {
        if (StoreWasClosedEvent != null)
        {
            StoreWasClosedEvent(appid);
        }
    }
    public event AdActionString StoreFailToOpenEvent;
    public event AdActionString StoreIsOpenEvent;
    public event AdActionString StoreWasClosedEvent;

    private void OnFalseBackFromBackground()
    {
        if (FalseBackFromBackgroundEvent != null)
        {
            FalseBackFromBackgroundEvent();
        }
    }

    /// <summary>
    /// Created in the PluginManager-ready handler registered by Initialize, so it is null until
    /// that event fires.
    /// </summary>
    private PreIAPPopup prePopup;
    public event AdAction InitInappsSuccessfullEvent;
    public event AdAction InitInappsFailEvent;
    public event AdAction DisableAllTouchesEvent;
    public event AdAction EnableAllTouchesEvent;

    private void OnDisableAllTouches()
    {
        if (DisableAllTouchesEvent != null)
        {
            DisableAllTouchesEvent();
        }
    }

    private void OnEnableAllTouches()
    {
        if (EnableAllTouchesEvent != null)
        {
            EnableAllTouchesEvent();
        }
    }

    protected void OnPurchaseSucesfull(string key)
    {
        if (PurchaseSucesfullEvent != null)
        {
            PurchaseSucesfullEvent(key);
        }
    }

    protected void OnPurchaseFail(string key)
    {
        if (PurchaseFailEvent != null)
        {
            PurchaseFailEvent(key);
        }
    }


    protected void OnRestoreInappsSuccesssfull()
    {
        if (RestoreInappsSuccessfullEvent != null)
        {
            RestoreInappsSuccessfullEvent();
        }
    }

    protected void OnRestoreInappsFail()
    {
        if (RestoreInappsFailEvent != null)
        {
            RestoreInappsFailEvent();
        }
    }

    /// <summary>
    /// Grants one receipt by mapping its SKU back to the game key, setting that key's PlayerPrefs
    /// flag to 1 and raising the success event; an unmapped SKU still raises success, but with an
    /// empty key and no stored flag.
    /// </summary>
    void PurchaseSuccessfull(SA_AmazonReceipt transaction)
    {
        Debug.Log("ABBA PurchaseSuccessfull");
        purchaseInProgress = false;
        string key;
        if (TryGetInappKey(transaction.Sku, out key))
        {
            PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
            OnPurchaseSucesfull(key);
        }
        else
        {
            OnPurchaseSucesfull(string.Empty);
        }
    }

    /// <summary>
    /// Also subscribed to the pre-purchase popup's cancel event, so a cancelled buy reaches
    /// listeners as a failure for that inapp string.
    /// </summary>
    void PurchaseFail(string inapp)
    {
        Debug.Log("ABBA PurchaseFail");
        purchaseInProgress = false;
        OnPurchaseFail(inapp);
    }

    void RestoreFail(string info)
    {
        restoreInProgress = false;
        OnRestoreInappsFail();
    }

    void RestoreSuccessfull()
    {
        restoreInProgress = false;
        OnRestoreInappsSuccesssfull();
    }

    void OnInitInappsSuccessfull()
    {
        Debug.Log("AmazonIAPProvider OnInitInappsSuccessfull");
        if (InitInappsSuccessfullEvent != null) InitInappsSuccessfullEvent();
    }

    void OnInitInappsFail()
    {
        if (InitInappsFailEvent != null) InitInappsFailEvent();
    }

    /// <summary>
    /// Keyed by game key, not SKU; it stays null until a successful product-data response, so price
    /// lookups return "0" before then.
    /// </summary>
    private Dictionary<string, SA_AmazonProductData> products = null;

    /// <summary>
    /// Holds the last successful purchase response; only its Sku is read.
    /// </summary>
    private AMN_PurchaseResponse receipt;

    void OnItemDataReceived(AMN_GetProductDataResponse result)
    {
        if (result.isSuccess)
        {
            _unavailableSkus = SA_AmazonBillingManager.instance.unavailableSkus;
            _availableItems = SA_AmazonBillingManager.instance.availableItems;

            if (PMLogger.DEBUG)
            {
                Debug.Log("Printing Unavaliuable items, total items: " + _unavailableSkus.Count);
                foreach (string s in _unavailableSkus)
                {
                    Debug.Log(s);
                }

                Debug.Log("Printing Avaliuable items, total items: " + _availableItems.Count);

                foreach (KeyValuePair<string, SA_AmazonProductData> pair in _availableItems)
                {
                    Debug.Log("**************");
                    Debug.Log(pair.Value.Sku);
                    Debug.Log(pair.Value.Price);
                    Debug.Log(pair.Value.Description);
                    Debug.Log(pair.Value.Title);
                    Debug.Log(pair.Value.ProductType);
                    Debug.Log(pair.Value.SmallIconUrl);
                }

                Debug.Log("RecivedProductList");
            }



            // Rebuilt on each successful response; SKUs with no local-parameter key are left out,
            // and two SKUs mapping to the same key would make Add throw.
            products = new Dictionary<string, SA_AmazonProductData>();
            foreach (var aItem in _availableItems.Values)
            {
                string purchaseKey;
                if (TryGetInappKey(aItem.Sku, out purchaseKey))
                {
                    if (PMLogger.DEBUG)
                    {
                        Debug.Log("RecivedProductList productIdentifier=" + aItem.Sku);
                        Debug.Log("RecivedProductList title=" + aItem.ToString());
                    }
                    products.Add(purchaseKey, aItem);
                }
            }
            // Requesting purchase updates here means owned entitlements are re-granted through
            // OnPurchaseUpdatesReceived after every successful product load.
            SA_AmazonBillingManager.instance.GetProductUpdates();

            OnInitInappsSuccessfull();
            SA_StatusBar.text = "Initialization  success!";
        }
        else
        {
            SA_StatusBar.text = "Initialization failed!";
            OnInitInappsFail();
        }
    }


    /// <summary>
    /// The success branch repeats the granting steps of PurchaseSuccessfull, but reads the SKU from
    /// the purchase response instead of a receipt.
    /// </summary>
    void OnPurchaseReceived(AMN_PurchaseResponse result)
    {
        if (result.isSuccess)
        {
            // Purchase Complete 
            receipt = result;
            SA_StatusBar.text = "Purchase success with " + receipt.Sku;

            if (PMLogger.DEBUG)
            {
                Debug.Log("ABBA PurchaseSuccessfull");
            }
            purchaseInProgress = false;
            string key;
            if (TryGetInappKey(receipt.Sku, out key))
            {
                PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
                OnPurchaseSucesfull(key);
            }
            else
            {
                OnPurchaseSucesfull(string.Empty);
            }
        }
        else
        {
            string reason = result.Status;
            SA_StatusBar.text = "Purchase failed with reason " + reason;

            if (PMLogger.DEBUG)
            {
                Debug.Log("ABBA PurchaseFail");
            }
            purchaseInProgress = false;

            string key;
            // A failure key is looked up only when the response carries a receipt id; with no
            // receipt id, or with an unmapped SKU, listeners get an empty key.
            if (result.ReceiptId != null && TryGetInappKey(result.Sku, out key))
            {
                OnPurchaseFail(key);
            }
            else
            {
                OnPurchaseFail(string.Empty);
            }
        }
    }

    /// <summary>
    /// Replaced from the manager on each successful updates response.
    /// </summary>
    List<SA_AmazonReceipt> listReceipts;

    void OnPurchaseUpdatesReceived(AMN_GetPurchaseProductsUpdateResponse result)
    {
        if (result.isSuccess)
        {           
            listReceipts = SA_AmazonBillingManager.instance.listReceipts;
            if (PMLogger.DEBUG)
            {
                Debug.Log("Printing Receipts list, total items: " + listReceipts.Count);
                foreach (SA_AmazonReceipt item in listReceipts)
                {
                    Debug.Log(item.Sku);
                    Debug.Log(item.ReceiptId);
                    Debug.Log(item.PurchaseDate);
                    Debug.Log(item.CancelDate);
                    Debug.Log(item.ProductType);
                }
            }
            

            SA_StatusBar.text = "OnPurchaseUpdatesRequestSuccessful!";

            if (PMLogger.DEBUG)
            {
                PMLogger.Log("AMAZON PurchaseUpdateRequestSuccessfull");
            }

            // Only receipts whose ProductType is "ENTITLED" are re-granted, and each raises its
            // own success event, so listeners can receive keys they already own.
            foreach (SA_AmazonReceipt pPurchasedProductItem in listReceipts)
            {
                if (pPurchasedProductItem.ProductType == "ENTITLED")
                {
                    PurchaseSuccessfull(pPurchasedProductItem);
                    if (PMLogger.DEBUG)
                    {
                        PMLogger.Log("Repurchasing: " + pPurchasedProductItem.Sku);
                    }
                }
            }
            // Runs after the loop, so restore success is reported only once every entitled receipt
            // has been granted.
            if (restoreInProgress) RestoreSuccessfull();
        }
        else
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("AMAZON PurchaseUpdateRequestFailed");
            }
            SA_StatusBar.text = "OnPurchaseUpdatesRequestFailed!";
            // The status text passed here is the failure message set just above.
            if (restoreInProgress) RestoreFail(SA_StatusBar.text);
        }
    }

    /// <summary>
    /// Only logs and shows the response status; nothing from it is stored.
    /// </summary>
    void OnGetUserId(AMN_GetUserDataResponse result)
    {
        string requestId = result.RequestId;
        string userId = result.UserId;
        string marketplace = result.Marketplace;
        string status = result.Status;

        SA_StatusBar.text = "GetUserData status " + result.Status;

        if (PMLogger.DEBUG)
        {
            Debug.Log("Received user data: " + requestId + " " + userId + " " + marketplace + " " + status);
        }
    }


    /// <summary>
    /// Both collections are copied from the manager on each successful product-data response.
    /// </summary>
    private List<string> _unavailableSkus;
    private Dictionary<string, SA_AmazonProductData> _availableItems;

    private List<string> revokedSkus;


    /// <summary>
    /// Must run before InitInapps so that the manager's responses reach this object; each call adds
    /// another set of subscriptions, so calling it twice makes every handler run twice.
    /// </summary>
    public void Initialize(Transform parent)
    {
        if (parent != null)
        {
            transform.parent = parent;
        }

        purchaseInProgress = false;

        if (PMLogger.DEBUG)
        {
            PMLogger.Log("<<< AmazonIAPProvider Initialize");
        }

        //Add Delegates
        SA_AmazonBillingManager.instance.OnGetProductDataReceived += OnItemDataReceived;
        SA_AmazonBillingManager.instance.OnPurchaseProductReceived += OnPurchaseReceived;
        SA_AmazonBillingManager.instance.OnGetPurchaseProductsUpdatesReceived += OnPurchaseUpdatesReceived;
        SA_AmazonBillingManager.instance.OnGetUserDataReceived += OnGetUserId;

        // The popup is built only once PluginManager reports ready; the string its buy event
        // passes goes straight to Purchase, in the same way BuyInapp passes the SKU it got from
        // TryGetInapp.
        PluginManager.PluginManagerIsReadyEvent += () =>
        {
            Debug.Log("AmazonIAPProvider PluginManagerIsReadyEvent");
            var gPrePopup = new GameObject("PreIAPPopup", typeof(PreIAPPopup));
            prePopup = (PreIAPPopup)gPrePopup.GetComponent(typeof(PreIAPPopup));
            prePopup.Initialize(transform);
            prePopup.DisableAllTouchesEvent += OnDisableAllTouches;
            prePopup.EnableAllTouchesEvent += OnEnableAllTouches;
            prePopup.CancelBuyInappEvent += PurchaseFail;
            prePopup.BuyInappEvent += delegate (string inapp) {
                Debug.Log("ABBA PREPOPUP BUYINAPPEVENT");

                SA_AmazonBillingManager.instance.Purchase(inapp);
            };
        };
    }

    public void InitSuccessfull(bool ready)
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("AMAZON Init inapps successfull");
        }
    }

    /// <summary>
    /// Unlike OnPurchaseUpdatesReceived, grants every receipt in the list whatever its ProductType.
    /// </summary>
    public void PurchaseUpdateRequestSuccessfull(List<string> stringList, List<SA_AmazonReceipt> receiptList)
    {

        if (PMLogger.DEBUG)
        {
            PMLogger.Log("AMAZON PurchaseUpdateRequestSuccessfull");
        }

        foreach (SA_AmazonReceipt item in receiptList)
        {
            PurchaseSuccessfull(item);
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Repurchasing: " + item.Sku);
            }
        }
    }

    public void PurchaseUpdateRequestFailed()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("AMAZON PurchaseUpdateRequestFailed");
        }
    }



    /// <summary>
    /// All-or-nothing: if any key has no local parameter, the method returns before Initialize and
    /// raises no event. For example, keys {"a","b"} with only "a" mapped leave the manager
    /// uninitialized.
    /// </summary>
    public void InitInapps(string[] keys)
    {
        //parse keys to inapps
        List<string> inapps = new List<string>();

        if (PMLogger.DEBUG)
        {
            Debug.Log("A AMAZON InitInapps: \n");
            for (int i = 0; i < keys.Length; i++)
            {
                Debug.Log("A Inapp: " + keys[i]);
            }
        }

        for (int i = 0; i != keys.Length; ++i)
        {
            string inapp;
            if (!TryGetInapp(keys[i], out inapp))
            {
                return;
            }
            inapps.Add(inapp);
        }

        if (PMLogger.DEBUG)
        {
            Debug.Log("B AMAZON InitInapps: \n");
            for (int i = 0; i < inapps.Count; i++)
            {
                Debug.Log("B Inapp: " + inapps[i]);
            }
        }



        if (PMLogger.DEBUG)
        {
            Debug.Log("AmazonIAPProvider InitInapps before Initialize");
        }
        SA_AmazonBillingManager.instance.Initialize(inapps);
    }

    /// <summary>
    /// An unmapped key is only logged; no fail event is raised and purchaseInProgress is left as it
    /// was.
    /// </summary>
    public void BuyInapp(string key)
    {
        Debug.Log("AMAZON BuyInapp: " + key);
        string inapp;
        if (TryGetInapp(key, out inapp))
        {
            Debug.Log("AMAZON BuyInapp key retreived successfully!");
            SA_AmazonBillingManager.instance.Purchase(inapp);
        }
    }
    
    /// <summary>
    /// Takes the same path as the one-argument overload; isConsumable does not change the request.
    /// </summary>
    public void BuyInapp(string key, bool isConsumable)
    {
        Debug.Log("AMAZON BuyInapp: " + key);
        string inapp;
        if (TryGetInapp(key, out inapp))
        {
            Debug.Log("AMAZON BuyInapp key retreived successfully!");
            SA_AmazonBillingManager.instance.Purchase(inapp);
        }
    }

    /// <summary>
    /// True once any grant path has stored 1 under the key's hash; DisableInappUnlocking resets it
    /// to 0.
    /// </summary>
    public bool IsInappBought(string key)
    {
        return PlayerPrefs.GetInt(FastHash.GenerateFastUniqueHash(key), 0) > 0;
    }

    public void RestoreInapps()
    {
        if (PMLogger.DEBUG)
        {
            PMLogger.Log("RestoreInapp NOT NEEDED ON KINDLE");
        }
        // The store's purchase updates re-grant the entitled receipts; its answer is the restore's result.
        restoreInProgress = true;
        SA_AmazonBillingManager.instance.GetProductUpdates();
    }

    /// <summary>
    /// Maps a game key to its store SKU through PluginManager local parameters; a null result
    /// counts as unmapped.
    /// </summary>
    private bool TryGetInapp(string key, out string inapp)
    {
        inapp = PluginManager.GetLocalParameter(key);

        if (inapp == null)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Plugin Manager dont have inapp with key=" + key + " in file" + " with local parameters, please add this tag to local parameters file");
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Reverse of TryGetInapp: finds the game key whose local parameter is the given SKU, with null
    /// counting as unmapped.
    /// </summary>
    private bool TryGetInappKey(string inapp, out string key)
    {
        key = PluginManager.GetLocalParameterKey(inapp);

        if (key == null)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("Plugin Manager dont have inapp =" + inapp + " in file" + " with local parameters, please add this tag to local parameters file");
            }
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns the store's price string unchanged in both modes, or "0" when products are not
    /// loaded yet or the key is unknown; priceSymbol is empty on every path.
    /// </summary>
    public string GetInappPrice(string key, bool getFormattedPrice, out string priceSymbol)
    {
        priceSymbol = string.Empty;

        if (products == null || !products.ContainsKey(key))
        {
            return "0";
        }

        priceSymbol = string.Empty;


        if (getFormattedPrice)
        {
            return products[key].Price;
        }
        else
        {
            return products[key].Price;
        }
    }

    /// <summary>
    /// Returns "0" under the same conditions as GetInappPrice; otherwise it returns the numeric
    /// part and a currency code separated by a space.
    /// </summary>
    public string GetInappPriceWithoutSpecialCharacters(string key)
    {
        if (products == null || !products.ContainsKey(key))
        {
            return "0";
        }

        string currency = string.Empty;
        string priceNumberOnly = string.Empty;

        string priceWithCurrency = products[key].Price;

        // Keeps only digits, commas and periods, so "$1.99" becomes "1.99".
        Regex rgx = new Regex("[^0-9,.]");
        priceNumberOnly = rgx.Replace(priceWithCurrency, string.Empty);

        // The currency code is picked from symbols in the original string, checked in this order.
        // "$1.99" yields "1.99 USD" when none of the culture comparisons match, and a price
        // matching no symbol yields the number followed by a space and an empty code.
        if (priceWithCurrency.Contains("$"))
        {
            if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "Canada")
            {
                currency = "CDN";
            }
            else if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "Australia")
            {
                currency = "AUD";
            }
            else if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "Brazil")
            {
                currency = "BRL";
            }
            else
            {
                currency = "USD";
            }

        }
        else if (priceWithCurrency.Contains(string.Empty + HexToChar("20AC")))
        {
            currency = "EUR";
        }
        else if (priceWithCurrency.Contains(string.Empty + HexToChar("00A3")))
        {
            currency = "GBP";
        }
        else if (priceWithCurrency.Contains(string.Empty + HexToChar("00A5")))
        {
            if (CultureInfo.CurrentCulture.ThreeLetterWindowsLanguageName == "Japan")
            {
                currency = "JPY";
            }
            else
            {
                currency = "CNY";
            }
        }
        else if (priceWithCurrency.Contains(string.Empty + HexToChar("0052") + HexToChar("0024")))
        {
            currency = "BRL";
        }
        else if (priceWithCurrency.Contains(string.Empty + HexToChar("007A") + HexToChar("0142")))
        {
            currency = "PLN";
        }

        return priceNumberOnly + " " + currency;
    }

    /// <summary>
    /// Parses the text as a hexadecimal ushort and casts it to a UTF-16 char; non-hex text throws
    /// FormatException, and a value over 16 bits throws OverflowException.
    /// </summary>
    public static char HexToChar(string hex)
    {
        return (char)ushort.Parse(hex, NumberStyles.HexNumber);
    }

    /// <summary>
    /// Clears the grant flag, so IsInappBought returns false and UnlockInapp can grant the key and
    /// announce it again.
    /// </summary>
    public void DisableInappUnlocking(string key)
    {
        PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 0);
    }

    /// <summary>
    /// Grants a key without a store purchase; the success event fires only when the flag changes
    /// from 0 to 1, so repeated unlocks are logged but not announced again.
    /// </summary>
    public void UnlockInapp(string key)
    {
        if (PluginManager.GetLocalParameter(key) != string.Empty)
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("StoreKitProvider Unlock inapp " + key);
            }
            if (PlayerPrefs.GetInt(FastHash.GenerateFastUniqueHash(key), 0) == 0)
            {
                PlayerPrefs.SetInt(FastHash.GenerateFastUniqueHash(key), 1);
                OnPurchaseSucesfull(key);
            }
            else
            {
                if (PMLogger.DEBUG)
                {
                    PMLogger.Log("StoreKitProvider inapp " + key + " is already unlocked");
                }
            }
        }
        else if (PMLogger.DEBUG)
        {
            PMLogger.Log("StoreKitProvider can't Unlock inapp " + key);
        }
    }

    /// <summary>
    /// Raises FalseBackFromBackgroundEvent before anything else; when the app store can be shown in
    /// a window the method only logs, otherwise it opens the Amazon app-page URI built from appId.
    /// </summary>
    public void DisplayAppInStore(string appId)
    {
        Debug.Log("[PM] DisplayAppInStore NOT IMPLEMENTED ON ANDROID");
        OnFalseBackFromBackground();

        if (PMNativeUtils.CanShowAppstoreInWindow())
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("DisplayAppInStore Show Appstore in window with appId=" + appId);
            }
        }
        else
        {
            if (PMLogger.DEBUG)
            {
                PMLogger.Log("DisplayAppInStore Show Appstore in Appstore ;)");
            }
            Application.OpenURL("amzn://apps/android?p=" + appId);
        }
    }

    /// <summary>
    /// Only logs a warning; banner is not used.
    /// </summary>
    public void DisplayAppInStore(string appId, string banner)
    {
        Debug.LogWarning("METHOD DisplayAppInStore in AndroidStoreKitProvider NOT IMPLEMENTED");
    }

    /// <summary>
    /// Only pausing is checked, not resuming; a pause while a purchase or restore is pending raises
    /// FalseBackFromBackgroundEvent.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (purchaseInProgress || restoreInProgress)
            {
                OnFalseBackFromBackground();
            }
        }
    }
}
