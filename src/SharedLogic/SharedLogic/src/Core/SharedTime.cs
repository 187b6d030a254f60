using System;

namespace SharedLogic.SharedLogic.src.Core
{
    /// <summary>
    /// Time in milliseconds since the Unix epoch. There is no time server: the device clock is the
    /// synced time, read as the clock at start plus the engine's real time since then.
    /// </summary>
    public static class SharedTime
    {
        private static readonly long StartTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        public static bool Synced => true;

        public static long GetTimestamp(bool synced)
        {
            return StartTimestamp + (long) (UnityEngine.Time.realtimeSinceStartup * 1000);
        }

        public static long FromMSToSec(long milliseconds)
        {
            return milliseconds / 1000;
        }
    }
}
