/// <summary>
/// What a shop pack sells; one value for each tab of the shop.
/// </summary>
public enum itemType
{
	Lives,
	Boosts,
	Coins
};
