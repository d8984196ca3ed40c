/*
 * Loads remote settings from Parse Config and exposes them as properties. Start applies any cached
 * CurrentConfig right away, then FetchConfig starts a coroutine and an asynchronous fetch. The
 * task continuation only writes the result or an error message into two fields, and the coroutine
 * polls those fields once per frame on the main thread. It then stores the config, copies its
 * values into the properties and raises OnFetchConfig. _isFetching and a non-null config keep
 * Start from fetching again.
 */
using Assets.Scripts.Framework.Util;
using Assets.Scripts.Framework.Services;
using Parse;
using System;
using System.Collections.Generic;
using UnityEngine;

public class ParseManager : MonoBehaviour, Provider {

	public event EventHandler OnFetchConfig;
	public static bool isInitialized { get; private set; }

	public ParseConfig config {
		get;
		private set;
	}

	public float interstitialDelay {
		get;
		private set;
	}

	public Dictionary<string, object> pieceWeights {
		get;
		private set;
	}

	public Dictionary<string, object> forceUpdateVersion {
		get;
		private set;
	}

	public int configVersion {
		get;
		private set;
	}

	public int boosterPrice {
		get;
		private set;
	}

	public int coinMultiplier {
		get;
		private set;
	} = 2;

	public bool showInterstitialAfterHomeClick {
		get;
		private set;
	}

	public bool ShowInterstitialAfterRewarded {
		get;
		private set;
	}

	public bool disableRewardedVideoOnRemoveAds {
		get;
		private set;
	}

	private bool _isFetching;
	private ParseConfig _workerThreadConfig;
	private string _workerThreadError;

	public void Awake() {
		// The first instance sets the static flag and survives scene loads; later instances skip
		// this block.
		if (!isInitialized) {
			isInitialized = true;
			DontDestroyOnLoad(gameObject);
		}
	}

	public void Start() {
		if (!_isFetching && config == null) {
			if (ParseConfig.CurrentConfig != null) {
				ParseConfigObject(ParseConfig.CurrentConfig);
			}
			FetchConfig();
		}
	}
	public void Destroy() {}

	private void FetchConfig() {
		// The coroutine runs up to its first yield inside StartCoroutine, so _isFetching is
		// already true before the fetch begins.
		StartCoroutine(ConfigCallbackLoop());
		ParseConfig.GetAsync().ContinueWith(task => {
			// On failure only the error is stored; the waiting coroutine reports it and ends.
			if (!task.IsFaulted && !task.IsCanceled) {
				_workerThreadConfig = task.Result;
			} else {
				_workerThreadError = task.IsCanceled ? "cancelled" : task.Exception.GetBaseException().Message;
			}
		});
	}

	private void MoveConfigToMainThread(ParseConfig config) {
		this.config = config;
	}

	/// <summary>
	/// Each key is applied only when TryGetValue finds it with the requested type; otherwise the
	/// property keeps its previous value, such as coinMultiplier's initial 2. The initial values of
	/// the locals do not matter, because an out argument is always overwritten.
	/// </summary>
	public void ParseConfigObject(ParseConfig config) {
		var weights = new Dictionary<string, object>();
		if (config.TryGetValue<Dictionary<string, object>>("Piece_Weights", out weights)) {
			pieceWeights = weights;
		}

		var delay = 0f;
		if (config.TryGetValue<float>("Interstitial_Delay", out delay)) {
			interstitialDelay = delay;
			Debug.Log("[Parse] Delay: " + interstitialDelay);
		}

		var version = 0;
		if (config.TryGetValue<int>("Config_Version", out version)) {
			configVersion = version;
			Debug.Log("[Parse] Version: " + configVersion);
		}

		var _boosterPrice = 0;
		if (config.TryGetValue<int>("Booster_Price", out _boosterPrice)) {
			boosterPrice = _boosterPrice;
			Debug.Log("[Parse] Booster Price: " + boosterPrice);
		}

		var _coinMultiplier = 2;
		if (config.TryGetValue<int>("Coin_Multiplier", out _coinMultiplier)) {
			coinMultiplier = _coinMultiplier;
			Debug.Log("[Parse] Coin Multiplier: " + coinMultiplier);
		}

		bool _showInterstitalAfterHomeClick = false;
		if (config.TryGetValue<bool>("Show_Interstitial_After_Home_Click", out _showInterstitalAfterHomeClick)) {
			showInterstitialAfterHomeClick = _showInterstitalAfterHomeClick;
			Debug.Log("[Parse] Show Interstitial After Home Click: " + showInterstitialAfterHomeClick);
		}

		bool _showInterstitialAfterRewarded = true;
		if (config.TryGetValue<bool>("Android_Show_Interstitial_After_Rewarded", out _showInterstitialAfterRewarded)) {
			ShowInterstitialAfterRewarded = _showInterstitialAfterRewarded;
			Debug.Log("[Parse] Show Interstitial After Rewarded: " + ShowInterstitialAfterRewarded);
		}

		var _forceUpdateVersion = new Dictionary<string, object>();
		if (config.TryGetValue<Dictionary<string, object>>("Force_Update_Version", out _forceUpdateVersion)) {
			forceUpdateVersion = _forceUpdateVersion;
			// The log reads the Android entry. A Dictionary indexer throws KeyNotFoundException
			// when that key is absent, and this happens after forceUpdateVersion is already
			// assigned.
			Debug.Log("[Parse] Force Update Version: " + forceUpdateVersion["Android"]);
		}

		bool disableOnRemoveAds = false;
		if (config.TryGetValue("Disable_Rewarded_With_Remove_Ads", out disableOnRemoveAds)) {
			disableRewardedVideoOnRemoveAds = disableOnRemoveAds;
			Debug.Log("[Parse] Disable rewarded video on remove ads: " + disableOnRemoveAds);
        }
	}

	private System.Collections.IEnumerator ConfigCallbackLoop() {
		_isFetching = true;
		// Either field becoming non-null ends the wait; the error is reset so that a later fetch
		// waits again rather than ending at once.
		while (_workerThreadConfig == null && _workerThreadError == null) {
			yield return null;
		}
		if (_workerThreadError != null) {
			Debug.LogWarning("[Parse] Config fetch failed: " + _workerThreadError);
			_workerThreadError = null;
			_isFetching = false;
			yield break;
		}

		MoveConfigToMainThread(_workerThreadConfig);
		ParseConfigObject(config);
		// Clearing the field lets a later fetch wait for its own result instead of reusing this
		// one.
		_workerThreadConfig = null;

		if (OnFetchConfig != null) {
			OnFetchConfig(this, EventArgs.Empty);
		}
		_isFetching = false;
	}
}
