// Stand-in for Stan's Assets Amazon Native billing manager: answers on a later frame, unpaid. Product data comes from
// the store's Catalogue, read from AmazonNative/Catalogue.txt (the app's products as the store lists them; SKUs not in
// it come back unavailable), a purchase fails as not paid, and the purchase updates (restore) list only receipts of
// paid purchases, so none. Only a test sets Paid. Handlers of destroyed objects (an earlier run) are not called.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using StandIns;

public class SA_AmazonBillingManager
{
    public static bool Paid = false;
    public static readonly List<SA_AmazonProductData> Catalogue = new List<SA_AmazonProductData>();

    private static SA_AmazonBillingManager shared;
    private int purchases;

    public event Action<AMN_GetProductDataResponse> OnGetProductDataReceived = delegate { };
    public event Action<AMN_PurchaseResponse> OnPurchaseProductReceived = delegate { };
    public event Action<AMN_GetPurchaseProductsUpdateResponse> OnGetPurchaseProductsUpdatesReceived = delegate { };
    public event Action<AMN_GetUserDataResponse> OnGetUserDataReceived = delegate { };

    public List<string> unavailableSkus { get; private set; }
    public Dictionary<string, SA_AmazonProductData> availableItems { get; private set; }
    public List<SA_AmazonReceipt> listReceipts { get; private set; }

    public static SA_AmazonBillingManager instance
    {
        get { return shared ?? (shared = new SA_AmazonBillingManager()); }
    }

    private SA_AmazonBillingManager()
    {
        unavailableSkus = new List<string>();
        availableItems = new Dictionary<string, SA_AmazonProductData>();
        listReceipts = new List<SA_AmazonReceipt>();
        if (Catalogue.Count == 0) ReadCatalogue();
    }

    /// <summary>
    /// In the plugin, product data comes from the Amazon service. Here it comes from the first
    /// Catalogue.txt found walking up from the base folder, with one product per line as
    /// Sku;Price;Title;Description;ProductType. Lines starting with # or holding fewer than five
    /// fields are skipped, and nothing is read when no such file exists.
    /// </summary>
    private static void ReadCatalogue()
    {
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
        {
            string file = Path.Combine(d.FullName, "stubs", "Sdks", "AmazonNative", "Catalogue.txt");
            if (!File.Exists(file)) continue;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split(';');
                if (line.StartsWith("#") || f.Length < 5) continue;
                Catalogue.Add(new SA_AmazonProductData { Sku = f[0], Price = f[1], Title = f[2], Description = f[3], ProductType = f[4] });
            }
            return;
        }
    }

    private static void Raise<T>(Action<T> handlers, T response)
    {
        foreach (Action<T> h in handlers.GetInvocationList())
        {
            UnityEngine.Object target = h.Target as UnityEngine.Object;
            if (target == null && h.Target is UnityEngine.Object) continue;
            h(response);
        }
    }

    public void Initialize(List<string> skus)
    {
        Debug.Log("[billing] amazon Initialize " + string.Join(",", skus));
        StandInRunner.After(0f, () =>
        {
            unavailableSkus.Clear();
            availableItems.Clear();
            foreach (string sku in skus)
            {
                SA_AmazonProductData product = Catalogue.Find(p => p.Sku == sku);
                if (product != null) availableItems[sku] = product;
                else unavailableSkus.Add(sku);
            }
            Debug.Log("[billing] amazon product data: " + availableItems.Count + " available, " + unavailableSkus.Count + " unavailable");
            Raise(OnGetProductDataReceived, new AMN_GetProductDataResponse { isSuccess = true });
        });
    }

    public void GetProductUpdates()
    {
        Debug.Log("[billing] amazon GetProductUpdates");
        StandInRunner.After(0f, () =>
        {
            Debug.Log("[billing] amazon purchase updates: " + listReceipts.Count + " receipts");
            Raise(OnGetPurchaseProductsUpdatesReceived, new AMN_GetPurchaseProductsUpdateResponse { isSuccess = true });
        });
    }

    public void Purchase(string sku)
    {
        Debug.Log("[billing] amazon Purchase " + sku);
        StandInRunner.After(0f, () =>
        {
            AMN_PurchaseResponse response = new AMN_PurchaseResponse { Sku = sku };
            SA_AmazonProductData product;
            if (!availableItems.TryGetValue(sku, out product))
            {
                response.Status = "INVALID_SKU";
            }
            else if (!Paid)
            {
                response.Status = "FAILED";
            }
            else
            {
                // Receipt ids here are "receipt-" plus a running count from 1, not ids issued by
                // Amazon. A SKU already owned can also be bought again, with no ALREADY_PURCHASED
                // status as the store gives.
                purchases++;
                SA_AmazonReceipt receipt = new SA_AmazonReceipt
                {
                    Sku = sku, ProductType = product.ProductType, ReceiptId = "receipt-" + purchases,
                    PurchaseDate = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()
                };
                listReceipts.Add(receipt);
                response.Status = "SUCCESSFUL";
                response.ReceiptId = receipt.ReceiptId;
                response.isSuccess = true;
            }
            Debug.Log("[billing] amazon purchase " + sku + ": " + response.Status + (Paid ? string.Empty : " (not paid)"));
            Raise(OnPurchaseProductReceived, response);
        });
    }
}
