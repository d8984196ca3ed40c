/// <summary>
/// Product types by what they grant. COIN_DOUBLER_VALUE is the value pack that includes the
/// doubler (the starter pack), so either type restores the doubler.
/// </summary>
public static class StoreType
{
	public const int COIN_DOUBLER		= ProductType.DOUBLE_COIN;
	public const int REMOVE_ADS			= ProductType.REMOVE_ADS;
	public const int COIN_DOUBLER_VALUE	= ProductType.STARTER_PACK;
}
