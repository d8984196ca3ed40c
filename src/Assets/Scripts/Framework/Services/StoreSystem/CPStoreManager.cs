/*
 * Declares a handler delegate that takes one Product and returns nothing.
 */
using UnityEngine;

namespace Assets.Scripts.Framework.Services.StoreSystem
{
	public delegate void OnPurchaseProductHandler(Product product);
}
