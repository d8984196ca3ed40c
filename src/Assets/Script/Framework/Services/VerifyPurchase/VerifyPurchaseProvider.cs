using System;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts.Framework.Services;
using Newtonsoft.Json.Linq;

namespace Assets.Script.Framework.Services.VerifyPurchase
{
    /// <summary>
    /// Checks Google Play purchases on the device: the signature (Base64, SHA1withRSA) must match the
    /// purchase data under the store's public key (Base64 X.509 SubjectPublicKeyInfo). Without a key
    /// that parses, or with a bad signature, every purchase fails. Receipts of the other form need a
    /// verification server, which there is none of, so they fail too.
    /// </summary>
    public class VerifyPurchaseProvider : VerifyPurchase
    {
        private readonly string _publicKey;

        public VerifyPurchaseProvider(string publicKey)
        {
            _publicKey = publicKey;
        }

        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public void Verify(string base64EncodedTransactionReceipt, Action<string, bool> success, Action<string> fail)
        {
            fail("No verification server for receipts");
        }

        /// <summary>
        /// success gets the purchase data and whether it is a test purchase (Google marks those
        /// with purchaseType 0).
        /// </summary>
        public void Verify(string signedData, string signature, Action<string, bool> success, Action<string> fail)
        {
            bool isValid;
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(_publicKey), out _);
                    isValid = rsa.VerifyData(Encoding.UTF8.GetBytes(signedData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception e)
            {
                fail("Cannot verify purchase: " + e.Message);
                return;
            }

            if (!isValid)
            {
                fail("Invalid purchase signature");
                return;
            }

            bool isSandbox = false;
            try
            {
                JToken purchaseType = JObject.Parse(signedData)["purchaseType"];
                isSandbox = purchaseType != null && purchaseType.Type == JTokenType.Integer && (int)purchaseType == 0;
            }
            catch (Exception)
            {
            }
            success(signedData, isSandbox);
        }
    }
}
