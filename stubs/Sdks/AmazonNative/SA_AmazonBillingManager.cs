// Stand-in for Stan's Assets Amazon Native billing manager: answers on a later frame, unpaid. Product data comes from
// the store's Catalogue (SKUs not in it come back unavailable), a purchase fails as not paid, and the purchase
// updates (restore) list only receipts of paid purchases, so none. Only a test sets Paid.
using System;
using System.Collections.Generic;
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
            OnGetProductDataReceived(new AMN_GetProductDataResponse { isSuccess = true });
        });
    }

    public void GetProductUpdates()
    {
        Debug.Log("[billing] amazon GetProductUpdates");
        StandInRunner.After(0f, () =>
        {
            Debug.Log("[billing] amazon purchase updates: " + listReceipts.Count + " receipts");
            OnGetPurchaseProductsUpdatesReceived(new AMN_GetPurchaseProductsUpdateResponse { isSuccess = true });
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
            OnPurchaseProductReceived(response);
        });
    }
}
