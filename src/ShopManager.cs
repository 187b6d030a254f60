using System.Collections.Generic;
using System.Linq;
using BalanceManager;
using DevToDev;
using DevToDevDemo;
using PG.StoreSale;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    #region Private Fields

    private const string DISABLE_ADS_PRODUCT_KEY = "disable_ads";

    public GameObject resourcesPrefab;
    public Transform resContainer;

    public GameObject shopPrefab;
    public GameObject goldContentPrefab;
    public Transform weaponContainer, armorContainer, constructionContainer;

    public GameObject saleProduct;
    [SerializeField]
    private GameObject _offerView;

    private SaleConfig _saleConfig;

    public Transform container;
    private StoreSaleController _saleController;

    /// <summary>
    /// Indexed by AddType; the empty entries match types that get no shop slot.
    /// </summary>
    private readonly List<string> _categories = new List<string>
    { "Resource", string.Empty, "Armor", "Weapon", string.Empty, "Construction" };

    public Text errorText;

    #endregion

    #region Public Properties

    public static bool IsConnected { get { return UM_InAppPurchaseManager.Client.IsConnected; } }

    #endregion

    #region Unity lifecycle

    private void Start()
    {
        PickOfferConfig();
        Init();
        CreateResourcesSlots();

        // This touches ErrorDialog.Instance early.
        if (ErrorDialog.Instance != null) Debug.Log(string.Empty);
    }

    #endregion

    #region Public Methods

    #endregion

    #region Private Methods

    private void Init()
    {
        if (IsConnected)
        {
            InitProducts();
        }
        else
        {
            // Products are built only after billing connects; the handler removes itself so it
            // runs once.
            UM_InAppPurchaseManager.Client.OnServiceConnected += OnBillingConnectFinishedAction;
            UM_InAppPurchaseManager.Client.Connect();
        }
    }

    private void OnBillingConnectFinishedAction(UM_BillingConnectionResult result)
    {
        UM_InAppPurchaseManager.Client.OnServiceConnected -= OnBillingConnectFinishedAction;

        Debug.Log(result.isSuccess ? "Connected" : "Failed to connect");

        if (result.isSuccess) InitProducts();
    }

    /// <summary>
    /// Pick special action
    /// </summary>
    private void PickOfferConfig()
    {
        try
        {
            _saleController = StoreSaleController.Instance;

            // The first available survival offer wins, and any failure leaves no offer.
            foreach (SaleConfig config in _saleController.ConfigStorage.ActionSurvival)
            {
                if (config.IsAvailable())
                {
                    _saleConfig = config;
                    break;
                }
            }
        }
        catch (System.Exception exception)
        {
            Debug.Log("ShopManager can't pick offer config. Exception: " + exception.Message);
        }
    }

    private void CreateResourcesSlots()
    {
        if (!resourcesPrefab) return;
        if (!resContainer) return;

        IEnumerable<Resource> resources = BalanceManager.BalanceManager.ShopBalance.Where(x => x.Type == "Shop");
        foreach (Resource item in resources)
        {
            GameObject obj;
            // Types other than 0, 2, 3 and 5 get no slot, and every slot uses resourcesPrefab.
            switch (item.AddType)
            {
                case 0: //Resources
                    obj = SmartPool.Instance.Spawn(resourcesPrefab, resContainer, Vector3.one);
                    obj.GetComponent<ShopSlot>().Init(item, _categories[item.AddType]);
                    break;
                case 2: //Armors
                    obj = SmartPool.Instance.Spawn(resourcesPrefab, armorContainer, Vector3.one);
                    obj.GetComponent<ShopSlot>().Init(item, _categories[item.AddType]);
                    break;
                case 3: //Weapons
                    obj = SmartPool.Instance.Spawn(resourcesPrefab, weaponContainer, Vector3.one);
                    obj.GetComponent<ShopSlot>().Init(item, _categories[item.AddType]);
                    break;
                case 5: //Construction Materials
                    obj = SmartPool.Instance.Spawn(resourcesPrefab, constructionContainer, Vector3.one);
                    obj.GetComponent<ShopSlot>().Init(item, _categories[item.AddType]);
                    break;
            }
        }
    }

    private void UpdateResourcesSlots()
    {

    }

    private void InitProducts()
    {
        Debug.Log("Initialize shop");

        if (!shopPrefab) return;

        // The offer banner is prepared before the regular products are listed.
        SetupOfferView();

        foreach (UM_InAppProduct item in UM_InAppPurchaseManager.InAppProducts)
        {
            //Ignore special offer prefixed keys
            if (!CanBeShowed(item.id))
                continue;

            Transform t = ((GameObject)Instantiate(shopPrefab, container.position, Quaternion.identity)).transform;
            t.SetParent(container);
            t.localScale = Vector3.one;
            t.rotation = Quaternion.identity;
            t.GetComponent<BillingItem>().InitProduct(item);
        }

        SortUI();
    }

    private void SortUI()
    {
        List<BillingItem> billing = new List<BillingItem>();
        for (int i = 0; i < container.childCount; i++)
        {
            BillingItem item = container.GetChild(i).GetComponent<BillingItem>();
            billing.Add(item);
        }

        // Children are reordered by InAppListener value in ascending order.
        billing = billing.OrderBy(i => InAppListener.GetValue(i.Product)).ToList();

        foreach (var bi in billing)
        {
            bi.transform.SetSiblingIndex(billing.IndexOf(bi));
        }
    }

    /// <summary>
    /// Setup special offer view if has special offer 
    /// </summary>
    private void SetupOfferView()
    {
        // The offer area starts hidden and is shown only when a config exists and its product has
        // loaded.
        var parent = saleProduct.transform.parent.gameObject;
        parent.SetActive(false);
        saleProduct.SetActive(false);
        _offerView.SetActive(false);

        UM_InAppProduct product = null;

        //Return if special offer can't be showed
        if (_saleConfig == null)
            return;

        product = UM_InAppPurchaseManager.GetProductById(_saleConfig.SKU);

        //Return if special offer product wasn't loaded
        if (product == null)
            return;

        parent.SetActive(true);
        _offerView.SetActive(true);

        OfferBillingItem item = _offerView.GetComponent<OfferBillingItem>();
        item.SetConfig(_saleConfig).InitProduct(product);
    }

    /// <summary>
    /// Returns is product special offer product
    /// </summary>
    private bool IsSpecialOffer(string SKU)
    {
        // A SKU with a dot counts as a special offer.
        return SKU.Split('.').Length > 1;
    }

    /// <summary>
    /// Products that can be showed in BillingItem
    /// </summary>
    private bool CanBeShowed(string SKU)
    {
        // Hides offer SKUs, the base item the current offer overlays, and the ad-removal product.
        return (!IsSpecialOffer(SKU) && !IsOfferOverlay(SKU) && SKU != DISABLE_ADS_PRODUCT_KEY);
    }

    private bool IsOfferOverlay(string SKU)
    {
        //Special offer can be null
        if (_saleConfig == null)
            return false;

        //If not available - can't be overlay
        if (!_saleConfig.IsAvailable())
            return false;

        //Split includes sku of special offer
        string[] splitted = _saleConfig.SKU.Split('.');

        //Action don't have overlay if splitted is empty
        if (splitted.Length <= 1)
            return false;

        // The part before the first dot is the base SKU that the offer replaces in the list.
        string baseItemSKU = splitted[0];

        return baseItemSKU == SKU;
    }

    #endregion
}
