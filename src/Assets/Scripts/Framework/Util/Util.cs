using System;

namespace Assets.Scripts.Framework.Util
{
    /// <summary>
    /// Time as Unix seconds, the unit the caches and notification timestamps compare against.
    /// </summary>
    public static class Util
    {
        public static long GetTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// A local or unspecified DateTime is taken as local time, a UTC one as UTC.
        /// </summary>
        public static long GetTimestampFromDateTime(DateTime dateTime)
        {
            return new DateTimeOffset(dateTime).ToUnixTimeSeconds();
        }
    }
}
