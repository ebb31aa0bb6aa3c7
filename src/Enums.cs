/// <summary>
/// The kinds that the data tables name in their text; each table parses its names into these.
/// </summary>
public class Enums
{
	public enum ArtifactEffect
	{
		BasecampUpgradeMinus,
		BuildingUpgradeMinus,
		TapGainPlus,
		TimeGainPlus,
		PvPStarPlus,
		PvPResourcePlus,
		PvPHPPlus,
		PvPAttackPlus,
	}

	public enum ShopPriceType
	{
		Free,
		Star,
		Stone,
		Cash,
	}

	public enum EngineeringEffect
	{
		TapGainMultiply,
		TimeGainMultiply,
		AutoTap,
		TimeSpeed,
	}

	public enum ShopGoodsType
	{
		Gold,
		Star,
		Stone,
		Battle,
		TapBonus,
		TimeBonus,
		AutoTap,
		Speed,
	}
}
