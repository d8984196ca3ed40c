using Assets.Scripts.Framework.Services.StoreSystem;

/// <summary>
/// The store's product list. Ids, prices and rewards are placeholders; the real ones and the
/// Google Play public key belong to the store account and are not in the source.
/// </summary>
public class MergedStoreConfig : Config
{
	static readonly Product[] _products = new Product[]
	{
		new Product("coins_medium", ProductType.PACK_MEDIUM, 0.99f, "USD", 500, true),
		new Product("coins_large", ProductType.PACK_LARGE, 4.99f, "USD", 3000, true),
		new Product("coins_xlarge", ProductType.PACK_XLARGE, 9.99f, "USD", 7000, true),
		new Product("coin_doubler", ProductType.DOUBLE_COIN, 2.99f, "USD", 0, false),
		new Product("remove_ads", ProductType.REMOVE_ADS, 1.99f, "USD", 0, false),
		new Product("starter_pack", ProductType.STARTER_PACK, 2.99f, "USD", 3400, false)
	};

	public override string GOOGLE_STOREKEY { get { return "GOOGLE_PLAY_PUBLIC_KEY"; } }
	public override Product[] defaultProducts { get { return _products; } }
}
