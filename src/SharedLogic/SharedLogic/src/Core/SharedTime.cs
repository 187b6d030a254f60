using System;

namespace SharedLogic.SharedLogic.src.Core
{
    /// <summary>
    /// Time in milliseconds since the Unix epoch. There is no time server: the device clock is the
    /// synced time.
    /// </summary>
    public static class SharedTime
    {
        public static bool Synced => true;

        public static long GetTimestamp(bool synced)
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public static long FromMSToSec(long milliseconds)
        {
            return milliseconds / 1000;
        }
    }
}
