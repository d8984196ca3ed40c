/*
 * Declares A/B test contracts: a provider that reports readiness and serves values by key, and an
 * adapter returning string data for a FEATURE or STORE slot through a callback.
 */
using System;

namespace Assets.Scripts.Framework.Services.ABTesting
{
	public interface ABTest : Provider
	{
		bool IsReady ();
        void AddReadyListener(Action callback);
        bool ContainsValueFor(string key);

        object GetValueFor(string key);
	}

    public interface ABTestAdapter
    {
        void GetData(DataSlot dataSlot, Action<string> callback);
    }

    public enum DataSlot {FEATURE, STORE} //FEATURE or STORE CONFIG
}
