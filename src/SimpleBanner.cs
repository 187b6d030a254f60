/*
 * Singleton that shows the banner for the first store-sale config, but only when that config is
 * available and its store product is loaded. ShowAfterExit sets a static flag, so the next
 * OnEnable shows the banner once and then clears the flag.
 */
using PG.Patterns;
using PG.StoreSale;
using UnityEngine;

public class SimpleBanner : Singleton<SimpleBanner>
{
    private static bool _showAfterExitInMenu = false;

    public GameObject banner;



    public void Show()
    {
        var config = StoreSaleController.Instance.GetFistConfig();
        if (config != null && config.IsAvailable())
        {
            UM_InAppProduct product = UM_InAppPurchaseManager.GetProductById(config.SKU);
            if (product == null)
                return;

            banner.SetActive(true);
            OfferBillingItem item = banner.GetComponentInChildren<OfferBillingItem>();
            item.SetConfig(config).InitProduct(config.SKU);
        }
    }

    public void ShowAfterExit(bool state)
    {
        _showAfterExitInMenu = state;
    }

    void OnEnable()
    {
        if (_showAfterExitInMenu)
        {
            Show();
            ShowAfterExit(false);
        }
    }
}
