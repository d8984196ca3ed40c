namespace Assets.Scripts.Framework.Services.StoreSystem
{
	/// <summary>
	/// Implicit values 0 to 4; STORE_ERROR collects every failure the other four do not match.
	/// </summary>
	public enum StoreError
	{
		PRODUCTS_NOT_FETCHED,		// if attempting to purchase a product before we have fetched pricing, you will get this error
		PRODUCT_NOT_AVAILABLE,		// if attempting to purchase an unknown product, you will get this error
		PURCHASE_CANCELLED,			// this error is thrown when the user cancels a purchase with a purchase flow
		ALREADY_OWNED,				// this error is thrown when the user already owns an item, or when there is an attempt to purchase the same item twice
		STORE_ERROR                 // other error types that were not caught have been thrown in here
	}
}
