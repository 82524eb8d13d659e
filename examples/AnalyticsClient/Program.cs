// Does the part of the product's COM client, which is not here (and Mono has no COM): points the
// beacon setting at a server, then tracks one page view through IAutomationWorkshopAnalytics.
// Usage: AnalyticsClient.exe BEACON_URL TITLE URL [REGISTRATION_STATUS]
using System;
using System.Threading;
using Microsoft.Win32;

using AutomationWorkshopServiceNet.Analytics;
using Manager;

namespace AnalyticsClient
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: AnalyticsClient.exe BEACON_URL TITLE URL [REGISTRATION_STATUS]");
                return 2;
            }

            // The host's set-up: the machine-wide setting that Tracker sends the beacon to.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Globals.constRegRoot + @"\" + Globals.constRegSettings))
            {
                key.SetValue(Globals.constRegBeaconUrl, args[0], RegistryValueKind.String);
            }

            IAutomationWorkshopAnalytics analytics = new CAutomationWorkshopAnalytics();
            int result = 0;
            string errorText = "";
            int code = analytics.TrackPageView(ref result, ref errorText, args[1], args[2], args.Length > 3 ? args[3] : "");
            Console.WriteLine("TrackPageView returned {0}", code);

            // The call returns before the beacon is sent from the thread pool.
            Thread.Sleep(3000);
            return 0;
        }
    }
}
