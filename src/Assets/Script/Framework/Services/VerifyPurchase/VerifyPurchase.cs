/*
 * Declares a purchase-verification provider that reports each check asynchronously through a
 * success or a fail callback.
 */
using System;
using Assets.Scripts.Framework.Services;

namespace Assets.Script.Framework.Services.VerifyPurchase
{
    public interface VerifyPurchase : Provider
    {
        void Verify(string base64EncodedTransactionReceipt,
			Action<string, bool> success, Action<string> fail);
		
		/// <summary>
		/// This overload checks signed data against a separate signature instead of one encoded
		/// receipt.
		/// </summary>
		void Verify(string signedData, string signature,
			Action<string, bool> success, Action<string> fail);
    }
}
