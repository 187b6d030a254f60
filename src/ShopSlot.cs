using DevToDev;
using GameItems;
using UnityEngine;
using UnityEngine.UI;

public class ShopSlot : DB_Core {
	private GameObject prefab;

	public Text name;
	public Text costText;
    public Image icon;

    string _category;
    string _id;
	private bool _addMultiplierToName;
	private string _localizationKey;

	private int cost;
	private bool _initialized;
	private string _actualLanguage;

	/// <summary>
	/// Starts with no items; the real items are set in Init.
	/// </summary>
	public ShopSlot () : base(new int[0]) {
		
	}

	/// <summary>
	/// The name is refreshed on enable if the language changed while the slot was hidden.
	/// </summary>
	void OnEnable() {
		if (_initialized) {
			UpdateName();
		}
	}
	
	public void Init(BalanceManager.Resource source, string category) {
		Item[] items = BalanceManager.BalanceManager.ToItems(source.files);

		string name = Localization.GetValueWithinCategory(source.LocalizationKey);
		if (string.IsNullOrEmpty(name)) {
			name = source.Name;
		} else {
			if (source.AddMultiplierToName) {
				// A multiplier is added only to localized names, for example "Wood x 10".
				name = name + " x " + items[0].count;
			}
		}

		_addMultiplierToName = source.AddMultiplierToName;
		_localizationKey = source.LocalizationKey;
		_actualLanguage = Localization.CurrentLocale;
		
		Init(source.Name, name, category, source.HP, items);
	}

	public void UpdateName() {
		if (_actualLanguage == Localization.CurrentLocale) {
			return;
		}
		
		_actualLanguage = Localization.CurrentLocale;
		var valueWithinCategory = Localization.GetValueWithinCategory(_localizationKey);
		if (string.IsNullOrEmpty(valueWithinCategory)) {
			// Falls back to the id here, while Init falls back to source.Name.
			valueWithinCategory = _id;
		} else if (_addMultiplierToName) {
			valueWithinCategory = valueWithinCategory + " x " +items[0].count;
		}
		
		name.text = valueWithinCategory;
	}
	
	private void Init(string id, string name, string category, int cost, Item[] items) {
		this.name.text = name;
		this.costText.text = cost.ToString();
		this.items = items;
		this.cost = cost;
		_id = id;
		_category = category;
		
		icon.sprite = DB_Core.GetItemSprite(items[0].id);

		_initialized = true;
	}

	public void BuyThis() {
		if (!Wallet.Instance.CanBuy(cost)) {
			ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.NotEnoughtMoney);
		} else {
			// Coins are taken and the drop given only after the confirmation dialog is accepted.
			ErrorDialog.Instance.SetError(ErrorDialog.ErrorType.ShopSure, ()=>{
				GoogleAnalyticsService.SendEvent("InnerShop", "Buy " + IdToName(items[0].id) + " " + items[0].count);
				Analytics.InAppPurchase(_id, _category, 1, cost, "coins");
				GetDrop(Vector3.zero);
				Wallet.Instance.Buy(cost);
				ErrorDialog.Instance.SetActive(false);
			});
		}
	}

}
