using UnityEngine;
using UnityEngine.SceneManagement;
using Assets.Scripts.Framework.Services.ABTesting;
using Assets.Scripts.Framework.Services;

/// <summary>
/// 
/// <para> Takes you to MainMenu scene and initializes all the configurations. </para>
/// 
/// </summary>
public class Initial : MonoBehaviour
{
	[SerializeField]
	protected bool 				 OfflineGameMode;       // determines whether there's an offline game-mode or not
	[SerializeField]
	protected Configuration.Mode OfflineMode;           // determines selected offline game-mode

	/// <summary>
	/// Configuration is initialized first because the offline or A/B branches below overwrite parts
	/// of it.
	/// </summary>
	private void Awake()
	{
		Assets.Scripts.Game.Config.Initialize();

		if (OfflineGameMode)
		{
			Configuration.DefaultConfiguration.gameMode = OfflineMode;
			SceneManager.LoadScene("MainMenu");
		}
		else
		{
			ABTesting abTest = ServiceLocator.GetABTesting();
			if (abTest.CanRequestTest())
			{   // check if the test can be requested & request it
				// MainMenu loads inside the callback, so the scene waits for the test response;
				// the variant is then applied after LoadScene has been called.
				abTest.RequestTest(delegate ()
				{
					SceneManager.LoadScene("MainMenu");
					if (abTest.hasActiveTest)
					{   // update the configuration according to the requested test variant which we are in & add analytics payloads 
						Configuration.UpdateConfigurationWithVariant(abTest.activeTest.Value.variant);
						AddAnalyticsPayloads();
					}
				});
			}
			else
			{   // check if there's an active test & update the configuration according to the test variant if so
				// When no request can be made, any existing active test is still applied before
				// the menu loads.
				if (abTest.hasActiveTest)
				{
					Configuration.UpdateConfigurationWithVariant(abTest.activeTest.Value.variant);
					AddAnalyticsPayloads();
				}
				SceneManager.LoadScene("MainMenu");
			}
		}
	}

	/// <summary>
	/// Converts test key and test variant into analytics payloads.
	/// </summary>
	private void AddAnalyticsPayloads()
	{
		Debug.Log("[ABTest] Adding analytics payloads");
		// The payload values are lambdas evaluated at send time, so "NaN" appears once no test is
		// active.
		GA.config.AddToPayload("test_key", () =>
		{   // attach test_key payload 
			ABTesting testService = ServiceLocator.GetABTesting();
			if (testService.hasActiveTest == false)
			{
				return "NaN";
			}
			return testService.activeTest.Value.testKey;
		})
		.AddToPayload("variant_key", () =>
		{   // attach test_variant payload
			ABTesting testService = ServiceLocator.GetABTesting();
			if (testService.hasActiveTest == false)
			{
				return "NaN";
			}
			return testService.activeTest.Value.variantKey;
		});
	}
}
