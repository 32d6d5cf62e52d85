/// <summary>
/// The boost a shop pack gives, named as the boost counts in PlayerData; None for packs of lives or
/// coins.
/// </summary>
public enum boostType
{
	None,
	TNT,
	Pickaxe,
	Shovel,
	HardHat,
	Jig,
	Sluice,
	Multi
};
