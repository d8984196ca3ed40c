/// <summary>
/// Product IDs as integer constants; values don't follow declaration order, since PACK_XLARGE is 6.
/// </summary>
public static class ProductType
{
    public const int PACK_XSMALL		= 0;
    public const int PACK_MEDIUM		= 1;
    public const int PACK_LARGE			= 2;
    public const int PACK_XLARGE		= 6;
	public const int DOUBLE_COIN		= 3;
	public const int REMOVE_ADS			= 4;
	public const int STARTER_PACK		= 5;
}
