using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Framework.Services.Advertising
{
	/// <summary>
	/// The ad unit ids of the platform the game is built for, both ways: unit to id (String.Empty
	/// for a unit with no id) and id to unit (default(T) for an unknown id).
	/// </summary>
	public class AdUnitIDStore<T> where T : struct
	{
		private readonly Dictionary<T, string> _ids;

		public AdUnitIDStore(Dictionary<AdPlatformType, Dictionary<T, string>> adUnitIds)
		{
#if UNITY_IOS
			AdPlatformType platform = AdPlatformType.MOBILE_IOS;
#else
			AdPlatformType platform = AdPlatformType.MOBILE_ANDROID;
#endif
			_ids = adUnitIds.ContainsKey(platform) ? adUnitIds[platform] : new Dictionary<T, string>();
		}

		public string this[T unit]
		{
			get
			{
				return _ids.ContainsKey(unit) ? _ids[unit] : String.Empty;
			}
		}

		public T IDToEnum(string id)
		{
			return _ids.FirstOrDefault((pair) => pair.Value == id).Key;
		}
	}
}
