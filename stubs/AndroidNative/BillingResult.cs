// Stand-in for the Android Native plugin's BillingResult (Google Play billing is absent).
public class BillingResult
{
	public const int OK = 0;
	public const int NOT_PAID = 1;
	public const int ERROR = 6;

	public int response;
	public string message;
	// The purchase concerned, or null.
	public GooglePurchaseTemplate purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		this.response = response;
		this.message = message;
		this.purchase = purchase;
	}

	public bool isSuccess
	{
		get { return response == OK; }
	}
}
