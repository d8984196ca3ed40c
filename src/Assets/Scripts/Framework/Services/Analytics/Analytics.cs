using System.Collections.Generic;

//Simple wrapper for an analytics service
namespace Assets.Scripts.Framework.Services.Analytics
{
	public interface Analytics : Provider
    {
        void TrackRevenue(int amount);
        /// <summary>
        /// eventData defaults to null, so an implementation must handle an event with no data.
        /// </summary>
        void TrackEvent(string eventName, Dictionary<string, string> eventData = null);
    }
}
