using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Assets.Scripts.Framework.Services.ABTesting
{
	/// <summary>
	/// A test this device joined: the test, its variant and the variant's data (Configuration keys).
	/// Persisted as JSON while the test runs; it is active until its end date (UTC) passes.
	/// </summary>
	public struct GABTest
	{
		public string testKey;
		public string variantKey;
		public DateTime endDate;
		public JObject variant;

		public GABTest(string testKey, string variantKey, DateTime endDate, JObject variant)
		{
			this.testKey = testKey;
			this.variantKey = variantKey;
			this.endDate = endDate;
			this.variant = variant;
		}

		[JsonIgnore]
		public bool isActive
		{
			get
			{
				return DateTime.UtcNow < endDate.ToUniversalTime();
			}
		}

		public bool Validate(GABTesting.VariantValidationHandler validator)
		{
			return validator(variant);
		}

		public override string ToString()
		{
			return "[GABTest: testKey=" + testKey + ", variantKey=" + variantKey + ", endDate=" + endDate.ToString("o") + "]";
		}
	}
}
