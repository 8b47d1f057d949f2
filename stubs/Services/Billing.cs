// Stand-in for the Google Play billing plug-in (not on this machine): billing answers unpaid (a
// purchase fails, nothing is owned) unless a test calls SetPaidForTest(true). Answers come on the next frame.
using System;
using System.Collections.Generic;
using SA.Common.Pattern;
using UnityEngine;

public enum GooglePurchaseState { Purchased, Canceled, Refunded, Failed }

public class GooglePurchaseTemplate
{
    public string SKU;
    public GooglePurchaseState State;
}

public class GoogleProductTemplate
{
    public string SKU;
    // Null until the store has told a price.
    public string LocalizedPrice;
    public string PriceCurrencyCode;
}

public class BillingResult
{
    public const int OK = 0, ServiceUnavailable = 2, Error = 6;

    public int Response;
    public string Message;
    public GooglePurchaseTemplate Purchase;
    public bool IsSuccess { get { return Response == OK; } }

    public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
    {
        Response = response;
        Message = message;
        Purchase = purchase;
    }
}

public class BillingInventory
{
    internal List<GoogleProductTemplate> Products = new List<GoogleProductTemplate>();
    internal List<string> Purchased = new List<string>();

    public bool IsProductPurchased(string SKU)
    {
        return Purchased.Contains(SKU);
    }

    public GoogleProductTemplate GetProductDetails(string SKU)
    {
        return Products.Find(p => p.SKU == SKU);
    }
}

public class AndroidInAppPurchaseManager : Singleton<AndroidInAppPurchaseManager>
{
    public static event Action<BillingResult> ActionProductPurchased;
    public static event Action<BillingResult> ActionProductConsumed;
    public static event Action<BillingResult> ActionBillingSetupFinished;
    public static event Action<BillingResult> ActionRetrieveProducsFinished;

    // Whether purchases go through; only tests set it.
    internal static bool Paid;

    public static AndroidInAppPurchaseManager Client { get { return Instance; } }

    public BillingInventory Inventory = new BillingInventory();

    public static void SetPaidForTest(bool paid)
    {
        Paid = paid;
    }

    public void AddProduct(string SKU)
    {
        if (Inventory.GetProductDetails(SKU) == null)
            Inventory.Products.Add(new GoogleProductTemplate { SKU = SKU });
    }

    public void Connect()
    {
        Raise(() => ActionBillingSetupFinished, new BillingResult(BillingResult.OK, "billing connected"));
    }

    /// <summary>
    /// The store is out of reach unless a test pays, so no store price is ever known.
    /// </summary>
    public void RetrieveProducDetails()
    {
        Raise(() => ActionRetrieveProducsFinished, Paid ? new BillingResult(BillingResult.OK, "inventory loaded")
            : new BillingResult(BillingResult.ServiceUnavailable, "store not reachable"));
    }

    public void Purchase(string SKU)
    {
        Engine.Print("pay", "Purchase " + SKU);
        GooglePurchaseTemplate purchase = new GooglePurchaseTemplate { SKU = SKU, State = Paid ? GooglePurchaseState.Purchased : GooglePurchaseState.Failed };
        if (Paid && !Inventory.IsProductPurchased(SKU))
            Inventory.Purchased.Add(SKU);
        Raise(() => ActionProductPurchased, Paid ? new BillingResult(BillingResult.OK, "paid", purchase)
            : new BillingResult(BillingResult.Error, "unpaid", purchase));
    }

    // The handlers are read when the answer arrives, as the game adds and removes them on the way.
    static void Raise(Func<Action<BillingResult>> handlers, BillingResult result)
    {
        Engine.Post(() =>
        {
            Action<BillingResult> h = handlers();
            if (h != null)
                h(result);
        });
    }
}
