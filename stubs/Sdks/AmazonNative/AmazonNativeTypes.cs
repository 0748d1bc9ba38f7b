// Stand-in for Stan's Assets Amazon Native data types: product data, receipts, the AMN_* responses of the billing
// manager, and the status bar label (SA_StatusBar.text, kept for whoever reads it).
public class SA_AmazonProductData
{
    public string Sku { get; set; }
    public string Price { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public string ProductType { get; set; }
    public string SmallIconUrl { get; set; }
}

public class SA_AmazonReceipt
{
    public string Sku { get; set; }
    public string ReceiptId { get; set; }
    public string ProductType { get; set; }
    public long PurchaseDate { get; set; }
    public long CancelDate { get; set; }
}

public class AMN_GetProductDataResponse
{
    public bool isSuccess { get; internal set; }
}

public class AMN_PurchaseResponse
{
    public bool isSuccess { get; internal set; }
    public string Sku { get; internal set; }
    public string ReceiptId { get; internal set; }
    public string Status { get; internal set; }
}

public class AMN_GetPurchaseProductsUpdateResponse
{
    public bool isSuccess { get; internal set; }
}

public class AMN_GetUserDataResponse
{
    public string RequestId { get; internal set; }
    public string UserId { get; internal set; }
    public string Marketplace { get; internal set; }
    public string Status { get; internal set; }
}

public static class SA_StatusBar
{
    public static string text { get; set; }
}
