using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Assets.Scripts.Framework.SceneAttach;
using System;
using System.Text;

namespace Assets.Scripts.Framework.Services.ABTesting
{
	public class GABTesting : ABTesting, Provider
	{
		private const string VERSION = "0.1.2";
		private const string NEW_USER_KEY = "ab_new_user_key";
		private const string ACTIVE_TEST_KEY = "ab_active_test_key";
		private const string LAST_SESSION_TIME_KEY = "last_session_time_key";
		private const string ANALYTICS_TEST_EVENT = "REG_TEST";
		private const double NEW_SESSION_INTERVAL = 300;

		//Collection of all SabClientError codes
		private const string SAB_CLIENT_ERROR_TIMEOUT = "20101";
		private const string SAB_CLIENT_ERROR_HTTP_ERROR = "20102";
		private const string SAB_CLIENT_ERROR_INVALID_JSON = "20103";
		private const string SAB_CLIENT_ERROR_INVALID_VARIANT = "20104";
		private const string SAB_CLIENT_ERROR_INVALID_EXPIRED = "20105";

		private string appID;
		private string apiEndpointURL;

		private TestEntryChecker entryChecker;
		private VariantValidationHandler variantValidator;

		private Assets.Scripts.Framework.Services.Analytics.Analytics analytics;
		private DB persistance;


		public delegate bool TestEntryChecker();
		public delegate bool VariantValidationHandler(JObject variant);

		public event TestEntryHandler OnEnterTest;
		public GABTesting(string apiEndpointURL, string appID, TestEntryChecker entryChecker, VariantValidationHandler variantValidator)
		{
			this.appID = appID;
			this.entryChecker = entryChecker;
			this.apiEndpointURL = apiEndpointURL;
			this.variantValidator = variantValidator;
		}

		//Urls

		private string registerURL
		{
			get
			{
				return apiEndpointURL + "/ab/register";
			}
		}

		private string errorURL
		{
			get
			{
				return apiEndpointURL + "/ab/notifyStatus";
			}
		}

		private string platformID
		{
			get
			{
				#if UNITY_ANDROID && !UNITY_EDITOR
				return "android";
				#elif UNITY_IOS && !UNITY_EDITOR
				return "ios";
				#else
				return "android";
				#endif
			}
		}

		//Service implementation

		private bool IsNewUser()
		{
			return persistance.GetBool(NEW_USER_KEY, true);
		}

		private void SetNewUser(bool isNewUser)
		{
			persistance.SetBool(NEW_USER_KEY, isNewUser);
		}

		private IEnumerator RequestTest(Action<bool, string> completionCallback)
		{
			Dictionary<string, string> payload = new Dictionary<string, string>() {
				{ "user_id", ServiceLocator.GetUserService().GetUserID() },
				{ "app_id", appID },
				{ "sdk_v", VERSION },
				{ "app_v", AppSettings.version },
				{ "platform_id", platformID },
			};
			string payloadJSON = JsonConvert.SerializeObject(payload);
			byte[] payloadBytes = Encoding.UTF8.GetBytes(payloadJSON);
			WWW www = new WWW(registerURL, payloadBytes);
			float timeout = 5; //in seconds
			float timeElapsed = 0;
			while (!www.isDone && timeElapsed < timeout)
			{
				timeElapsed += Time.unscaledDeltaTime;
				yield return null;
			}
			
			if (!www.isDone || www.error != null) //timeout or error -> finish with error
			{
				if (timeElapsed >= timeout)
				{
					TrackError(null, SAB_CLIENT_ERROR_TIMEOUT);
				}
				else
				{
					TrackError(null, SAB_CLIENT_ERROR_HTTP_ERROR);
				}
				
				if (completionCallback != null)
				{
					completionCallback(false, null);
				}
				yield break;
			}
			
			if (completionCallback != null)
			{
				completionCallback(true, www.text);
			}
		}

		private void OnTestResponse(bool isSuccessfull, string responseText)
		{
			if (!isSuccessfull)
			{
				return;
			}

			Debug.Log("[ABTest] Response received: " + responseText);

			//Parse response
			GABTest? test = ParseTestResponse(responseText);

			if (test == null)
			{
				TrackError(null, SAB_CLIENT_ERROR_INVALID_JSON);
				return;
			}

			GABTest unwrappedTest = test.Value;

			if (unwrappedTest.isActive)
			{
				//Check validity of test variant
				if (unwrappedTest.Validate(variantValidator))
				{
					Debug.Log("[ABTest] Joining new test: " + unwrappedTest.ToString());
					JoinTest(unwrappedTest);
				}
				else
				{
					TrackError(unwrappedTest, SAB_CLIENT_ERROR_INVALID_VARIANT);
				}
			}
			else
			{
				TrackError(unwrappedTest, SAB_CLIENT_ERROR_INVALID_EXPIRED);
			}
		}

		private struct TestJSON
		{
			public string test_key;
			public DateTime end_date;
			public VariantJSON variants;

			public bool isValid
			{
				get
				{
					return !string.IsNullOrEmpty(test_key) && variants.data != null && !string.IsNullOrEmpty(variants.key);
				}
			}

			public GABTest ToTest()
			{
				return new GABTest(test_key, variants.key, end_date, variants.data);
			}
		}

		private struct VariantJSON
		{
			public JObject data;
			public string key;
		}

		private GABTest? ParseTestResponse(string text)
		{
			if (string.IsNullOrEmpty (text))
			{
				return null;
			}
			try
			{
				TestJSON json = JsonConvert.DeserializeObject<TestJSON>(text);
				if (!json.isValid)
				{
					throw new Exception();
				}
				return json.ToTest();
			}
			catch (Exception e)
			{
				Debug.LogWarning("[ABTest] Invalid response JSON: " + text + ", " + e.ToString());
				return null;
			}
		}

		private void TrackTestJoin(GABTest test)
		{
			analytics.TrackEvent(ANALYTICS_TEST_EVENT, new Dictionary<string, string> {
				{ "test_key", test.testKey },
				{ "variant_key", test.variantKey },
				{ "status", "S" }
			});
		}

		private void TrackError(GABTest? test, string reason)
		{
			Debug.LogWarning("[ABTest] " + reason);
			Dictionary<string, string> analyticsParams = GenerateErrorPayloadDictionary(test, reason);
			analytics.TrackEvent(ANALYTICS_TEST_EVENT, analyticsParams);
			
			SceneAttachment.AttachCoroutine(HTTPPostError(test, reason));
		}
		
		private IEnumerator HTTPPostError(GABTest? test, string reason)
		{
			Dictionary<string, string> payloadDictionary = GenerateErrorPayloadDictionary(test, reason);
			payloadDictionary.Add("user_id", ServiceLocator.GetUserService().GetUserID());

			string payloadJSON = JsonConvert.SerializeObject(payloadDictionary);
			byte[] payloadBytes = Encoding.UTF8.GetBytes(payloadJSON);
			
			WWW www = new WWW(errorURL, payloadBytes);
			yield return www;
			
			if (www.error == null)
			{
				Debug.Log("[ABTest] Error is posted to endpoint");
			}
			else
			{
				Debug.Log("[ABTest] Error while posting error to endpoint: " + www.error);
			}
		}
		
		private Dictionary<string, string> GenerateErrorPayloadDictionary(GABTest? test, string reason)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string> {
				{ "status", "F" },
				{ "reason", reason },
			};
			if (test != null)
			{
				dictionary.Add("test_key", test.Value.testKey);
				dictionary.Add("variant_key", test.Value.variantKey);
			}
			return dictionary;
		}

		private void PersistTest(GABTest test)
		{
			string testJSON = JsonConvert.SerializeObject(test);
			persistance.SetString(ACTIVE_TEST_KEY, testJSON);
		}

		private GABTest? LoadPersistedTest()
		{
			string testJSON = persistance.GetString(ACTIVE_TEST_KEY);
			if (string.IsNullOrEmpty(testJSON))
			{
				return null;
			}
			return JsonConvert.DeserializeObject<GABTest>(testJSON);
		}

		private void JoinTest(GABTest test)
		{
			activeTest = test;
			PersistTest(test);
			TrackTestJoin(test);

			if (OnEnterTest != null)
			{
				OnEnterTest(test);
			}
		}

		private void ExitTest(GABTest test)
		{
			activeTest = null;
			persistance.Remove(ACTIVE_TEST_KEY);
		}

		private void TrackLogin()
		{
			Debug.Log("[ABTest] Tracking login");
			analytics.TrackEvent("ab_login");
		}

		private void OnAnalyticsTrackLogin(object sender, EventArgs args)
		{
			TrackLogin();
		}

		private IEnumerator PerformAfter(int frames, Action work)
		{
			int i = 0;
			while (i < frames)
			{
				yield return null;
				i++;
			}
			work();
		}

		private void OnApplicationPause(bool isPaused)
		{
			if (isPaused)
			{
				PersistSessionTime();
			}
			else
			{
				DateTime? sessionTime = LoadSessionTime();
				if (sessionTime != null && IsNewSession(sessionTime.Value) && hasActiveTest)
				{
					Debug.Log ("[ABTest] It's a new session. Will track login.");

					//delay event tracking because of app resume performance issues in devices
					SceneAttachment.AttachCoroutine(PerformAfter(5, () => {
						TrackLogin();
					}));
				}
				DeleteSessionTime();
			}
		}

		private void PersistSessionTime()
		{
			persistance.SetLong(LAST_SESSION_TIME_KEY, DateTime.UtcNow.ToFileTimeUtc());
		}

		private DateTime? LoadSessionTime()
		{
			if (!persistance.HasKey(LAST_SESSION_TIME_KEY))
			{
				return null;
			}
			return DateTime.FromFileTimeUtc(persistance.GetLong(LAST_SESSION_TIME_KEY, DateTime.UtcNow.ToFileTimeUtc()));
		}

		private void DeleteSessionTime()
		{
			persistance.Remove(LAST_SESSION_TIME_KEY);
		}

		private bool IsNewSession(DateTime previousSessionTime)
		{
			return (DateTime.UtcNow - previousSessionTime).TotalSeconds > NEW_SESSION_INTERVAL;
		}

		//Service life cycle

		public void Awake()
		{
			SceneAttachment.AddPauseListener(OnApplicationPause);
		}

		public void Start()
		{
			analytics = ServiceLocator.GetAnalytics();
			persistance = ServiceLocator.GetDB();
			DeleteSessionTime(); //outdated session time means the app was closed in last session

			GABTest? test = LoadPersistedTest();
			if (test != null)
			{
				GABTest unwrappedTest = test.Value;
				Debug.Log ("[ABTest] Has persisted test: " + unwrappedTest);
				//Load and show active test
				if (unwrappedTest.isActive && unwrappedTest.Validate(variantValidator))
				{
					Debug.Log ("[ABTest] Test is active");
					activeTest = unwrappedTest;
					//delay event tracking because of app resume performance issues in devices
					SceneAttachment.AttachCoroutine(PerformAfter(5, () => {
						TrackLogin();
					}));
				}
				else
				{
					Debug.Log ("[ABTest] Test has expired. Exiting...");
					ExitTest(unwrappedTest);
				}
			}
		}

		public void Destroy()
		{
			analytics = null;
			persistance = null;
			entryChecker = null;
			variantValidator = null;
			SceneAttachment.RemovePauseListener(OnApplicationPause);
		}

		//A/B API

		public GABTest? activeTest
		{
			get; private set;
		}

		public bool hasActiveTest
		{
			get
			{
				return activeTest != null;
			}
		}

		public bool CanRequestTest()
		{
			return !hasActiveTest && IsNewUser() && entryChecker();
		}

		public void RequestTest(Action completionCallback)
		{
			if (!CanRequestTest())
			{
				return;
			}

			Debug.Log("[ABTest] Making a test request");
			SceneAttachment.AttachCoroutine(RequestTest((isSuccessfull, responseText) => {
				OnTestResponse(isSuccessfull, responseText);
				if (completionCallback != null)
				{
					completionCallback();
				}
				if (isSuccessfull && hasActiveTest)
				{
					TrackLogin();
				}
			}));
			SetNewUser(false);
		}
	}
}
