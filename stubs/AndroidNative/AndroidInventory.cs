// Stand-in for the Android Native plugin's billing inventory, products and purchases (Google Play billing is absent).
using System.Collections.Generic;

public class GoogleProductTemplate
{
	public string SKU;
	public string title;
	public string price;
	public string priceCurrencyCode;
	public string priceAmountMicros;
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string originalJson;
	public string signature;
}

public class AndroidInventory
{
	public List<GoogleProductTemplate> products = new List<GoogleProductTemplate>();
	internal List<GooglePurchaseTemplate> purchases = new List<GooglePurchaseTemplate>();

	// Null for a product that the store did not list.
	public GoogleProductTemplate GetProductDetails(string SKU)
	{
		return products.Find(p => p.SKU == SKU);
	}

	public bool IsProductPurchased(string SKU)
	{
		return purchases.Exists(p => p.SKU == SKU);
	}
}
