/*
 * Holds per-process analytics visit state kept in the machine-wide Settings key. The static
 * constructor runs once, on first use. It reads the stored session count and the first and
 * previous visit times, using now for any that are missing, then writes back the first visit, the
 * incremented count, and the current time as the next run's previous visit, and picks a random
 * session id. GenerateCookieValue combines these into a cookie string on its first call and caches
 * it; all times are Unix seconds in UTC.
 */
using System;
using System.Globalization;

namespace Manager.Analytics
{
	static class AnalyticsSession
	{
        internal static int firstVisit = -1;
        public static string GenerateCookieValue()
        {
            if (cookie == null)
            {
                // Built only on the first call and reused afterwards; placeholder {3}
                // (currentVisit) appears in both parts, so visits 100, 200, 300 with count 5 give
                // "__utma=1.<id>.100.200.300.5".
                cookie = string.Format(CultureInfo.InvariantCulture,
                    "__utma=1.{0}.{1}.{2}.{3}.{4};+__utmz=1.{3}.1.1.utmcsr=(direct)|utmccn=(direct)|utmcmd=(none);"
                    ,
                                       GetUniqueVisitorId(), firstVisit, previousVisit
                                       , currentVisit, GetSessionCount());
            }
            return cookie;
        }

        public static string GenerateSessionId()
        {
            return sessionId;
        }

        internal static string GetUniqueVisitorId()
        {
            Random random = new Random();
            return
                string.Format(CultureInfo.InvariantCulture, "{0}{1}", random.Next(100000000, 999999999), "00123456789");
        }

        internal static string sessionId { get; set; }
        internal static string cookie { get; set; }
        internal static int sessionCount { get; set; }

        /// <summary>
        /// The -1 initializers run before the static constructor body, which replaces them, so
        /// callers never observe -1.
        /// </summary>
        internal static int previousVisit = -1;
        internal static int currentVisit = -1;

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1);

        static AnalyticsSession()
        {
            sessionCount = MyRegistry.ReadOptionGlobal(Globals.constRegCurrentSession, 1);
            firstVisit = MyRegistry.ReadOptionGlobal(Globals.constRegFirstVisit, GetVisitTime());
            previousVisit = MyRegistry.ReadOptionGlobal(Globals.constRegPreviousVisit, GetVisitTime());
            currentVisit = GetVisitTime();
            bool prev = MyRegistry.temporarlyDisableErrors;
            try
            {
                MyRegistry.temporarlyDisableErrors = true;
                MyRegistry.WriteOptionGlobal(Globals.constRegFirstVisit, firstVisit);
                // Incrementing before writing means the stored count and GetSessionCount both give
                // the new value, e.g. a stored 4 becomes 5.
                MyRegistry.WriteOptionGlobal(Globals.constRegCurrentSession, ++sessionCount);
                MyRegistry.WriteOptionGlobal(Globals.constRegPreviousVisit, currentVisit);
            }
            finally
            {
                MyRegistry.temporarlyDisableErrors = prev;
            }

            Random random = new Random();
            sessionId = random.Next(100000000, 999999999).ToString(CultureInfo.InvariantCulture);
        }

        public static int ToUnixTime(DateTime current)
        {
            // Fractional seconds are truncated, e.g. 1970-01-02 00:00:30.9 gives 86430.
            return (int)(current.Subtract(Epoch).TotalSeconds);
        }

        /// <summary>
        /// Returns unix time for current date in UTC
        /// </summary>
        internal static int GetVisitTime()
        {
            return ToUnixTime(DateTime.UtcNow);
        }

        internal static int GetSessionCount()
        {
            return sessionCount;
        }
    }
}
