/*
 * Sells the game's in-app packs through AndroidInAppPurchaseManager and grants their rewards into
 * PlayerData. Enabling the component subscribes to the billing callbacks and calls LoadStore,
 * which picks the daily deal, registers every pack ID and connects. A successful setup requests
 * product details, after which PackInfoSetup can copy titles and prices into the packs. A
 * consumable pack is consumed first and rewarded from the consume callback, while other packs are
 * rewarded as soon as the transaction succeeds. Every reward ends with PlayerData.Save and
 * OnIAPPurchased, and setup or transaction failures raise OnIAPError.
 */
using System;
using Parse;
using UnityEngine;
using GameAnalyticsSDK;

public class MyIAP : MonoBehaviour {

	/// <summary>
	/// Raised at the end of RewardAndroidPurchase, after PlayerData.Save; it carries nothing about
	/// which pack was bought.
	/// </summary>
	public static event IapPurchased OnIAPPurchased;
	public static event IapError OnIAPError;

	public bool sandboxMode;
	/// <summary>
	/// packServerID ties each entry to a store product, and bundleType decides whether a purchase
	/// is consumed before its reward is granted.
	/// </summary>
	public IapPacks[] packs;
	/// <summary>
	/// Looked up by the GameManager tag in OnEnable, so that object must exist with a PlayerData
	/// component before this one is enabled.
	/// </summary>
	private PlayerData playerData;
	/// <summary>
	/// Product ID of today's daily deal, chosen by SetupDailyDeal and kept across sessions in
	/// PlayerPrefs under the same key name.
	/// </summary>
	[HideInInspector]public string dailyDealToUse_NonConsumable;

	private bool androidStoreLoaded;

	void OnEnable () {
		playerData = GameObject.FindWithTag("GameManager").GetComponent<PlayerData>();

		AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnInitComplete;
		AndroidInAppPurchaseManager.ActionProductPurchased += OnTransactionComplete;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished;
		AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;

		// Called after the subscriptions above so the billing callbacks it leads to reach this
		// component.
		LoadStore ();
	}

	/// <summary>
	/// Removing OnInitComplete again is harmless when it has already removed itself.
	/// </summary>
	void OnDisable () {
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnInitComplete;
		AndroidInAppPurchaseManager.ActionProductPurchased -= OnTransactionComplete;
		AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
		AndroidInAppPurchaseManager.ActionProductConsumed -= OnProductConsumed;
	}

	/// <summary>
	/// The daily deal is chosen and all product IDs are registered before loadStore is called, so
	/// the manager holds every product when details are later requested.
	/// </summary>
	public void LoadStore () {
		androidStoreLoaded = false;
		SetupDailyDeal();
		SetupPackIDs();
		AndroidInAppPurchaseManager.instance.loadStore();
		Debug.Log("1");
	}

	private void SetupPackIDs () {
		for ( int i = 0; i < packs.Length; i++) {
			AndroidInAppPurchaseManager.instance.addProduct(packs[i].packServerID);
			Debug.Log ("2: " + packs[i].packServerID);
		}
	}

	/// <summary>
	/// True once the billing connection is up; product details may still be missing, which
	/// StoreLoadedSuccessfully checks.
	/// </summary>
	public bool IsStoreLoaded () {
		Debug.Log ("3");
		return AndroidInAppPurchaseManager.instance.IsConnectd;
	}

	public bool StoreLoadedSuccessfully () {
		Debug.Log ("4");
		return (AndroidInAppPurchaseManager.instance.IsInventoryLoaded);
	}

	/// <summary>
	/// Callback for retrieveProducDetails; a failure here is only logged and does not raise
	/// OnIAPError.
	/// </summary>
	void OnRetrieveProductsFinished(BillingResult result) {
		
		if(result.isSuccess) {
			
			Debug.Log("6");
			androidStoreLoaded = true;
			Debug.Log ("Retrieved products on server, number of items on server: "+ AndroidInAppPurchaseManager.instance.inventory.products.Count);
			
			
		} else {
			Debug.Log ("Could not retrieve items from server || " + result.response + " " + result.message);
		}
	}

	/// <summary>
	/// Unsubscribes itself first, so only the first setup result after OnEnable is handled. Success
	/// chains straight into the product-details request.
	/// </summary>
	void OnInitComplete (BillingResult result) {
		AndroidInAppPurchaseManager.ActionBillingSetupFinished -= OnInitComplete;
		if (result.isSuccess) {
			Debug.Log ("****Android IAP store inited successfully: " + result.message);
			Debug.Log ("5");
			AndroidInAppPurchaseManager.instance.retrieveProducDetails();
		} else {
			Debug.Log("****Android IAP store could not init: " + result.message);
			if (OnIAPError != null) {
				OnIAPError();
			}
		}
	}

	/// <summary>
	/// Needs product details loaded (StoreLoadedSuccessfully), because every pack ID is looked up
	/// in the inventory. Always returns true once the loop finishes.
	/// </summary>
	public bool PackInfoSetup () {
		
		for (int i = 0; i < packs.Length; i++) {

			Debug.Log("TITLE: " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).title);
			Debug.Log("CURENCY SYMBOL: " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).priceCurrencyCode);
			Debug.Log("PRICE: " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).price);
            Debug.Log("MICRO PRICE: " + AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).priceAmountMicros);

            packs[i]._packTitle = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).title;
			packs[i]._cost = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).price;
			packs[i]._currencyCode = AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).priceCurrencyCode;
            // priceAmountMicros is a string of millionths of the currency unit; dividing by 10000
            // gives hundredths, so "990000" becomes 99. long.Parse throws on non-numeric text.
            packs[i]._costCents = (int)(long.Parse(AndroidInAppPurchaseManager.instance.inventory.GetProductDetails(packs[i].packServerID).priceAmountMicros) / 10000);

        }
		return true;
	}

	/// <summary>
	/// Consumable and daily consumable packs always go to the store. For any other type, a product
	/// the inventory already shows as purchased is rewarded directly, with no new transaction.
	/// </summary>
	public void Purchase (string packServerID) {
		for ( int i = 0; i < packs.Length; i++) {
			if (packServerID == packs[i].packServerID && (packs[i].bundleType == IapPacks.BundleType.Consumable || packs[i].bundleType == IapPacks.BundleType.Daily_Consumable)) {
				AndroidInAppPurchaseManager.instance.purchase(packServerID);
			} else if (packServerID == packs[i].packServerID) {
				if(AndroidInAppPurchaseManager.instance.inventory.IsProductPurchased (packServerID) == true) {
					RewardAndroidPurchase(packServerID);
				} else {
					AndroidInAppPurchaseManager.instance.purchase(packServerID);
				}
            }
		}		
	}

	/// <summary>
	/// Consumable packs are consumed here and rewarded later in OnProductConsumed; other types are
	/// rewarded at once. On success, an SKU matching no pack does nothing.
	/// </summary>
	void OnTransactionComplete (BillingResult result) {
		if(result.isSuccess) {
			Debug.Log ("****ANDROID TRANSACTION SUCCESSFUL...****");
			for (int i = 0; i < packs.Length; i++) {
				if (packs[i].packServerID == result.purchase.SKU && (packs[i].bundleType == IapPacks.BundleType.Consumable || packs[i].bundleType == IapPacks.BundleType.Daily_Consumable)) {
					AndroidInAppPurchaseManager.instance.consume(result.purchase.SKU);
				} else if (packs[i].packServerID == result.purchase.SKU) {
					RewardAndroidPurchase(result.purchase.SKU);
				}
			}	

		} else {
			Debug.Log("Android Product Transaction Failed: " + result.message);
			if (OnIAPError != null) {
				OnIAPError();
			}
		}
	}

	/// <summary>
	/// Sends the business event for the first pack with the consumed SKU, using the cents and
	/// currency that PackInfoSetup stored (their defaults if it has not run), then grants the
	/// reward.
	/// </summary>
	void OnProductConsumed (BillingResult result) {      
		for (int i = 0; i < packs.Length; i++) {
			if (packs[i].packServerID == result.purchase.SKU) {
				GameAnalytics.NewBusinessEventGooglePlay (packs[i]._currencyCode, packs[i]._costCents, packs[i].bundleType.ToString(), packs[i]._packTitle, "Main Menu", result.purchase.originalJson, result.purchase.signature);
				break;
			}
		 }

		RewardAndroidPurchase (result.purchase.SKU);
	}

	/// <summary>
	/// A Coins pack adds rewardAmount coins, except -1, which turns ads off and updates the options
	/// menu. A Lives pack acts only on 1, 5 or 999. Save and OnIAPPurchased run even when no pack
	/// matched.
	/// </summary>
	private void RewardAndroidPurchase (string SKU) {
		for (int i = 0; i < packs.Length; i++) {
			if (packs[i].packServerID == SKU) {
				if (packs[i].rewardType == IapPacks.RewardType.Coins) {
					if (packs[i].rewardAmount == -1) {
						playerData.showAds = false;
						GameObject.FindWithTag ("Options").GetComponent<Menu_Options>().ToggleShowAdsOption();
					} else {
						playerData.coins = playerData.coins + packs[i].rewardAmount;
						GameAnalytics.NewResourceEvent (GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Coins", packs[i].rewardAmount, "purchase", "LifePurchased");
					}
				} else if (packs[i].rewardType == IapPacks.RewardType.Lives) {
					if (packs[i].rewardAmount == 1) {
						GameObject.FindWithTag ("GameManager").GetComponent<LifeSystem>().AddLife(false);
						GameAnalytics.NewResourceEvent (GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Coins", packs[i].rewardAmount, "purchase", "LifePurchased");
					} else if (packs[i].rewardAmount == 5) {
						for (int j = 0; j < 5; j++) {
							GameObject.FindWithTag ("GameManager").GetComponent<LifeSystem>().AddLife(false);
						}
						GameAnalytics.NewResourceEvent (GA_Resource.GAResourceFlowType.GAResourceFlowTypeSource, "Coins", packs[i].rewardAmount, "purchase", "LifePurchased");
					} else if (packs[i].rewardAmount == 999) {
						playerData.coins = playerData.coins + 200;
						// Fills lives up to five: with 2 lives, j runs 2, 3, 4 and AddLife is
						// called three times; with 5 or more, not at all.
						for (int j = playerData.lives; j < 5; j++) {
							GameObject.FindWithTag ("GameManager").GetComponent<LifeSystem>().AddLife(false);
						}
						playerData.infiniteLives = true;
					}
				}
			}
		}
		playerData.Save();
		if (OnIAPPurchased != null) {
			OnIAPPurchased();
		}
	}

	/// <summary>
	/// On a new day a random Daily_Consumable pack is picked and stored. On the same day the stored
	/// ID is reloaded, defaulting to "None". The date written at the end is what the next call
	/// compares against.
	/// </summary>
	private void SetupDailyDeal () {
		string lastDayPlayed = PlayerPrefs.GetString ("lastDayPlayed_iAP", "Never");
		if (CustomTime.NewDay(lastDayPlayed) == true) {
				int length = 0;
				// Counting first lets the array be sized exactly. With no daily packs, nothing is
				// picked or stored and the field keeps its previous value.
				for (int i = 0; i < packs.Length; i++) {
					if(packs[i].bundleType == IapPacks.BundleType.Daily_Consumable) {
						length++;
					}
				}
				if (length == 0) {
					
				} else {
					IapPacks[] dailyDeals = new IapPacks[length];
					length = 0;
					for (int i = 0; i < packs.Length; i++) {
						if(packs[i].bundleType == IapPacks.BundleType.Daily_Consumable) {
							dailyDeals.SetValue(packs[i], length);
							length++;
						}
					}
					if (dailyDeals.Length == 0) {

					} else {
						// The int overload of Random.Range excludes the maximum, so with three
						// daily packs the index is 0, 1 or 2.
						dailyDealToUse_NonConsumable = dailyDeals[UnityEngine.Random.Range (0, dailyDeals.Length)].packServerID;
					}
			
					PlayerPrefs.SetString ("dailyDealToUse_NonConsumable", dailyDealToUse_NonConsumable);
				}
		} else {
			dailyDealToUse_NonConsumable = PlayerPrefs.GetString ("dailyDealToUse_NonConsumable", "None");
		}
		
		PlayerPrefs.SetString ("lastDayPlayed_iAP", DateTime.Today.ToString());
	}

	public delegate void IapError();
	public delegate void IapPurchased();
}
