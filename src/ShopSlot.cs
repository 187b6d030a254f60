/*
 * One shop tile. After Init, Update refreshes its label every frame with a countdown, a sold-out
 * text, a watch-ad text or the store price. A click asks for confirmation, then either plays an ad
 * or starts a purchase. On success it records the purchase in ShopModule, reports it to analytics
 * and mails the drops.
 */
using System;
using Anal;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.YesNoDialog;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class ShopSlot : MonoBehaviour {
	public Text name;
	public Text costText;
    public Image icon;

    string _category;
    string _id;
	private ShopResource _resource;
	private UM_InAppProduct _product;
	private ShopModule _shopModule;

	private bool _initialized;

	public string Category { get { return _category; } }

	public ShopResource Resource { get { return _resource; } }

	void Awake() {
		GetComponent<Button>().onClick.AddListener(BuyThis);
	}

	/// <summary>
	/// A real-money offer comes with its store product, which gives its price.
	/// </summary>
	public void Init(ShopResource source, UM_InAppProduct product = null) {
		_shopModule = UnitySharedLogic.Instance.SharedLogic.Get<ShopModule>();
		_resource = source;
		_product = product;
		_id = source.id;
		_category = source.ShopType;

		name.text = GameLocalization.Localize(_id);
		icon.sprite = GameItem.LoadShopSprite(source.ImageName);

		_initialized = true;
		Update();
	}

	/// <summary>
	/// The price, or the time left while the offer refreshes, counting down.
	/// </summary>
	void Update() {
		if (!_initialized) {
			return;
		}

		long timeLeft = _shopModule.GetTimeLeft(_resource);
		// Checked in order: time left, then sold out, then ad or price. For example, 3725 seconds
		// shows 01:02:05. A non-ad resource needs its product, because LocalizedPrice is read.
		costText.text = timeLeft > 0 ? string.Format("{0:00}:{1:00}:{2:00}", timeLeft / 3600, timeLeft / 60 % 60, timeLeft % 60)
			: !_shopModule.CanBuyCounter(_resource) ? GameLocalization.Localize("shop_sold_out")
			: _resource.Ads ? GameLocalization.Localize("shop_watch_ad") : _product.LocalizedPrice;
	}

	public void BuyThis() {
		if (!_shopModule.IsAvailable(_resource)) {
			SetError("shop_not_available");
		} else {
			// The offer is paid for only after the confirmation dialog is accepted.
			SetError("shop_sure", ()=>{
				if (_resource.Ads) {
					ShowAd();
				} else {
					// OnPurchaseFinished unsubscribes on its first call, whether the purchase
					// succeeded or failed.
					UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinished;
					UM_InAppPurchaseManager.Client.Purchase(_resource.InappID);
				}
			});
		}
	}

	private void ShowAd() {
		if (!Advertisement.IsReady()) {
			SetError("shop_no_ad");
			return;
		}

		Advertisement.Show(new ShowOptions { resultCallback = result => {
			// Only a finished ad grants the reward; a skipped or failed ad gives nothing and shows
			// no message.
			if (result == ShowResult.Finished) {
				_shopModule.WatchAdElement(_resource);
				AnalManager.InAppPurchase(_id, _category, 1, 0, "ads");
				GetDrop();
			}
		}});
	}

	private void OnPurchaseFinished(UM_PurchaseResult result) {
		UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinished;
		if (!result.isSuccess) {
			SetError("shop_purchase_failed");
			return;
		}

		_shopModule.PurchaseElement(_resource);
		// Price is reported in hundredths, so 4.99 becomes 499.
		AnalManager.InAppPurchase(_id, _category, 1, (int) Math.Round(_product.ActualPrice * 100), _product.CurrencyCode);
		GetDrop();
	}

	/// <summary>
	/// The offer's drops go to mail and never expire there; a lootbox goes as it is.
	/// </summary>
	private void GetDrop() {
		var mail = UnitySharedLogic.Instance.SharedLogic.Get<MailStorageModule>();
		// DropAll sends every id. Otherwise one index from 0 to Length-1 is picked at random.
		string[] dropIds = _resource.DropAll ? _resource.DropId : new[] { _resource.DropId[UnityEngine.Random.Range(0, _resource.DropId.Length)] };
		foreach (string dropId in dropIds) {
			if (_resource.IsLootbox) {
				mail.AddLootbox(dropId, 1, "shop", true, -1);
			} else {
				mail.AddDrop(dropId, "shop", -1);
			}
		}
	}

	/// <summary>
	/// With onYes, the dialog offers buy and cancel; without it, only ok. The body text comes from
	/// the key plus "_desc".
	/// </summary>
	private static void SetError(string error, Action onYes = null) {
		YesNoDialog.Show(GameLocalization.Localize(error), GameLocalization.Localize(error + "_desc"),
			GameLocalization.Localize(onYes == null ? "ok" : "shop_buy"), onYes, onYes == null ? null : GameLocalization.Localize("shop_cancel"));
	}

}
