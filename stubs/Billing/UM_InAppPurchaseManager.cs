// Stand-in for the UM_* in-app purchase plugin (not the plugin's code): connecting reads the app's
// product list with its prices from Resources/InAppProducts ("id;price;currency" a line), and a
// purchase answers unpaid. Only a test's own call to SetTestPurchasesPaid makes it answer paid.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

public class UM_BillingConnectionResult
{
    public bool isSuccess;
}

public class UM_PurchaseResult
{
    public bool isSuccess;
    public UM_InAppProduct product;
}

public class UM_InAppProduct
{
    public string id;
    public float ActualPrice;
    public string CurrencyCode;

    public string LocalizedPrice => ActualPrice.ToString("0.00", CultureInfo.InvariantCulture) + " " + CurrencyCode;
}

public class UM_BillingClient
{
    private bool _paid;

    public bool IsConnected { get; private set; }

    public event Action<UM_BillingConnectionResult> OnServiceConnected;

    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    public void Connect()
    {
        UM_InAppPurchaseManager.InAppProducts = Resources.Load<TextAsset>("InAppProducts").text
            .Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
            .Select(line => line.Split(';'))
            .Select(f => new UM_InAppProduct {id = f[0], ActualPrice = float.Parse(f[1], CultureInfo.InvariantCulture), CurrencyCode = f[2]})
            .ToList();
        IsConnected = true;
        OnServiceConnected?.Invoke(new UM_BillingConnectionResult {isSuccess = true});
    }

    public void Purchase(string productId)
    {
        Debug.Log("[billing] purchase " + productId + (_paid ? ": paid" : ": unpaid"));
        OnPurchaseFinished?.Invoke(new UM_PurchaseResult {isSuccess = _paid, product = UM_InAppPurchaseManager.GetProductById(productId)});
    }

    /// <summary>
    /// For tests only: whether the purchases that follow are answered paid.
    /// </summary>
    public void SetTestPurchasesPaid(bool paid)
    {
        _paid = paid;
    }
}

public static class UM_InAppPurchaseManager
{
    public static UM_BillingClient Client { get; } = new UM_BillingClient();

    public static List<UM_InAppProduct> InAppProducts { get; internal set; } = new List<UM_InAppProduct>();

    public static UM_InAppProduct GetProductById(string id)
    {
        return InAppProducts.FirstOrDefault(p => p.id == id);
    }
}
