// Stand-in for the Android Native plugin's AndroidInAppPurchaseManager (Google Play billing is absent): products from catalogue.json, purchases answered on the next frame, unpaid unless a test pays, and kept in the run's inventory only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager>
{
	public static event Action<BillingResult> ActionBillingSetupFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionProductConsumed;
	public static event Action<BillingResult> ActionRetrieveProducsFinished;

	private static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions {IncludeFields = true};
	private static bool nextPurchasePaid;

	private readonly List<string> skus = new List<string>();

	public bool IsConnectd { get; private set; }
	public bool IsInventoryLoaded { get; private set; }
	public AndroidInventory inventory = new AndroidInventory();

	// For tests only: the next purchase is paid.
	public static void MarkNextPurchasePaid()
	{
		nextPurchasePaid = true;
	}

	public void loadStore()
	{
		// The store connects at once and the setup event is raised before this method returns,
		// whereas the plugin's billing connection answers later through the Android side.
		IsConnectd = true;
		Debug.Log("Billing: store connected");
		Raise(ActionBillingSetupFinished, new BillingResult(BillingResult.OK, "Setup successful."));
	}

	public void addProduct(string SKU)
	{
		if (!skus.Contains(SKU))
		{
			skus.Add(SKU);
		}
	}

	// Lists the added products found in the catalogue.
	public void retrieveProducDetails()
	{
		// Products come from a local file, and the event is raised before this method returns,
		// whereas the plugin fetches product details from Google Play and answers later.
		List<GoogleProductTemplate> catalogue = JsonSerializer.Deserialize<List<GoogleProductTemplate>>(File.ReadAllText(ServiceFolder.Shipped("AndroidNative/catalogue.json")), jsonOptions);
		inventory = new AndroidInventory();
		foreach (GoogleProductTemplate product in catalogue)
		{
			if (skus.Contains(product.SKU))
			{
				inventory.products.Add(product);
			}
		}
		IsInventoryLoaded = true;
		Debug.Log("Billing: " + inventory.products.Count + " products listed");
		Raise(ActionRetrieveProducsFinished, new BillingResult(BillingResult.OK, "Products retrieved."));
	}

	public void purchase(string SKU)
	{
		if (!nextPurchasePaid)
		{
			Debug.Log("Billing: purchase of " + SKU + " not paid");
			AnswerLater(new BillingResult(BillingResult.NOT_PAID, "Payment not made for " + SKU));
			return;
		}
		nextPurchasePaid = false;
		Dictionary<string, object> order = new Dictionary<string, object>();
		order["orderId"] = "order." + Guid.NewGuid().ToString("N");
		order["productId"] = SKU;
		order["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		order["purchaseState"] = 0;
		GooglePurchaseTemplate bought = new GooglePurchaseTemplate();
		bought.SKU = SKU;
		bought.originalJson = JsonSerializer.Serialize(order);
		bought.signature = "unsigned";
		inventory.purchases.Add(bought);
		Debug.Log("Billing: purchase of " + SKU + " paid");
		AnswerLater(new BillingResult(BillingResult.OK, "Purchase successful.", bought));
	}

	// The store's purchase screen answers on the next frame, after the game has turned to waiting for it.
	private static void AnswerLater(BillingResult result)
	{
		GameObject screen = new GameObject("Store Purchase Screen");
		screen.AddComponent<PurchaseAnswer>().result = result;
	}

	private class PurchaseAnswer : MonoBehaviour
	{
		public BillingResult result;

		void Update()
		{
			Destroy(gameObject);
			Raise(ActionProductPurchased, result);
		}
	}

	public void consume(string SKU)
	{
		GooglePurchaseTemplate owned = inventory.purchases.Find(p => p.SKU == SKU);
		if (owned == null)
		{
			Raise(ActionProductConsumed, new BillingResult(BillingResult.ERROR, SKU + " is not owned"));
			return;
		}
		inventory.purchases.Remove(owned);
		Debug.Log("Billing: consumed " + SKU);
		Raise(ActionProductConsumed, new BillingResult(BillingResult.OK, "Consumed.", owned));
	}

	private static void Raise(Action<BillingResult> action, BillingResult result)
	{
		if (action != null)
		{
			action(result);
		}
	}
}
