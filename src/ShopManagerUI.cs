/*
 * Builds the shop screen. Start gets the ShopModule, picks a special offer, and creates ad-watch
 * slots at once. It connects to in-app billing if needed; once connected, it adds one slot per
 * store product that has an enabled ShopResource. Product slots are sorted by ShopOrder. Tabs show
 * slots whose category string equals the current ShopType name. A special offer gets its own view,
 * and keys containing a dot, the offer's base product and the ads-removal key are left out of the
 * normal list.
 */
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;
using UnityEngine.UI;

public class ShopManagerUI : MonoBehaviour
{
    /// <summary>
    /// The tabs, named as the definitions' ShopType.
    /// </summary>
    public enum ShopType
    {
        Gold,
        Food
    }

    #region Private Fields

    /// <summary>
    /// Product key left out of the slot list by CanBeShowed.
    /// </summary>
    private const string DISABLE_ADS_PRODUCT_KEY = "disable_ads";

    public GameObject resourcesPrefab;
    public Transform resContainer;

    public GameObject shopPrefab;
    public GameObject goldContentPrefab;

    public GameObject saleProduct;
    [SerializeField]
    private GameObject _offerView;

    /// <summary>
    /// Offer chosen in PickOfferConfig, or null when none is enabled and available or the lookup
    /// threw.
    /// </summary>
    private ShopResource _saleConfig;

    public Transform container;
    private ShopModule _shopModule;
    /// <summary>
    /// Starts as Gold, the enum's first value, so the first slots shown belong to the Gold tab.
    /// </summary>
    private ShopType _currentType;

    public Text errorText;
    [SerializeField] private Button _closeButton;

    #endregion

    #region Public Properties

    public static bool IsConnected { get { return UM_InAppPurchaseManager.Client.IsConnected; } }

    #endregion

    #region Unity lifecycle

    /// <summary>
    /// Order matters. _shopModule must exist before PickOfferConfig, and _saleConfig must be chosen
    /// before Init, because InitProducts may run right away when billing is already connected.
    /// </summary>
    private void Start()
    {
        _shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
        _closeButton.onClick.AddListener(() => gameObject.SetActive(false));
        PickOfferConfig();
        Init();
        CreateResourcesSlots();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Shows the slots of that tab's offers and hides the others.
    /// </summary>
    public void ShowContent(ShopType type)
    {
        _currentType = type;
        // Inactive slots are included so hidden ones can be shown again. Both containers are
        // searched, and a category such as "Gold" is matched as a string.
        foreach (ShopSlot slot in container.GetComponentsInChildren<ShopSlot>(true).Concat(resContainer.GetComponentsInChildren<ShopSlot>(true)))
        {
            slot.gameObject.SetActive(slot.Category == type.ToString());
        }
    }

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
            // The handler removes itself on its first call, so it runs once per Connect. A failed
            // connection leaves the product list empty, and nothing here retries.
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
            // The first available special offer wins, and any failure leaves no offer.
            foreach (ShopResource config in Definitions.GetAll<ShopResource>().Where(x => x.IsSpecialOffer && x.Enabled))
            {
                if (_shopModule.IsAvailable(config))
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

        // Ad resources need no billing, so they are listed even when the connection fails.
        IEnumerable<ShopResource> resources = Definitions.GetAll<ShopResource>().Where(x => x.Enabled && x.Ads);
        foreach (ShopResource item in resources.OrderBy(x => x.ShopOrder))
        {
            GameObject obj = Instantiate(resourcesPrefab, resContainer);
            obj.GetComponent<ShopSlot>().Init(item);
        }

        ShowContent(_currentType);
    }

    private void UpdateResourcesSlots()
    {

    }

    private void InitProducts()
    {
        Debug.Log("Initialize shop");

        if (!shopPrefab) return;

        SetupOfferView();

        foreach (UM_InAppProduct item in UM_InAppPurchaseManager.InAppProducts)
        {
            //Ignore special offer prefixed keys
            if (!CanBeShowed(item.id))
                continue;

            // The first enabled resource with a matching InappID is used; products without one get
            // no slot.
            ShopResource resource = Definitions.GetAll<ShopResource>().FirstOrDefault(x => x.Enabled && x.InappID == item.id);
            if (resource == null)
                continue;

            Transform t = Instantiate(shopPrefab, container.position, Quaternion.identity).transform;
            // Instantiated at the container position, then reparented, with scale and rotation
            // reset afterwards.
            t.SetParent(container);
            t.localScale = Vector3.one;
            t.rotation = Quaternion.identity;
            t.GetComponent<ShopSlot>().Init(resource, item);
        }

        SortUI();
        ShowContent(_currentType);
    }

    private void SortUI()
    {
        List<ShopSlot> billing = new List<ShopSlot>();
        // Every child is expected to carry a ShopSlot with a Resource, because the sort reads
        // Resource.ShopOrder.
        for (int i = 0; i < container.childCount; i++)
        {
            ShopSlot item = container.GetChild(i).GetComponent<ShopSlot>();
            billing.Add(item);
        }

        // Children are reordered by the offers' ShopOrder in ascending order.
        billing = billing.OrderBy(i => i.Resource.ShopOrder).ToList();

        foreach (var bi in billing)
        {
            // IndexOf gives each slot its rank in the sorted list, so children with orders 3, 1, 2
            // become 1, 2, 3. OrderBy is stable, so equal orders keep their old relative order.
            bi.transform.SetSiblingIndex(billing.IndexOf(bi));
        }
    }

    /// <summary>
    /// Setup special offer view if has special offer 
    /// </summary>
    private void SetupOfferView()
    {
        // Everything is hidden first, so a missing offer or an unloaded product leaves the offer
        // area off. saleProduct stays hidden even when the offer view is shown.
        var parent = saleProduct.transform.parent.gameObject;
        parent.SetActive(false);
        saleProduct.SetActive(false);
        _offerView.SetActive(false);

        UM_InAppProduct product = null;

        //Return if special offer can't be showed
        if (_saleConfig == null)
            return;

        product = UM_InAppPurchaseManager.GetProductById(_saleConfig.InappID);

        //Return if special offer product wasn't loaded
        if (product == null)
            return;

        parent.SetActive(true);
        _offerView.SetActive(true);

        ShopSlot item = _offerView.GetComponent<ShopSlot>();
        item.Init(_saleConfig, product);
    }

    /// <summary>
    /// Returns is product special offer product
    /// </summary>
    private bool IsSpecialOffer(string SKU)
    {
        // "a.b" splits into two parts and counts as a special-offer key; a key without a dot does
        // not.
        return SKU.Split('.').Length > 1;
    }

    /// <summary>
    /// Products that can be showed in a ShopSlot
    /// </summary>
    private bool CanBeShowed(string SKU)
    {
        return (!IsSpecialOffer(SKU) && !IsOfferOverlay(SKU) && SKU != DISABLE_ADS_PRODUCT_KEY);
    }

    private bool IsOfferOverlay(string SKU)
    {
        //Special offer can be null
        if (_saleConfig == null)
            return false;

        //If not available - can't be overlay
        if (!_shopModule.IsAvailable(_saleConfig))
            return false;

        //Split includes sku of special offer
        string[] splitted = _saleConfig.InappID.Split('.');

        //Action don't have overlay if splitted is empty
        if (splitted.Length <= 1)
            return false;

        string baseItemSKU = splitted[0];

        // An available offer with InappID "pack.sale" hides the product "pack" from the normal
        // list.
        return baseItemSKU == SKU;
    }

    #endregion
}
