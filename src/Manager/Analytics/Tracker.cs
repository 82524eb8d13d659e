/*
 * Sends a page-view hit to an analytics beacon without blocking the caller. TrackPageView packs
 * its three arguments into a list and queues TrackPageViewThread on the thread pool. The worker
 * builds the query parameters from the static settings and AnalyticsSession and appends the
 * registration status to the user agent. RequestUrlAsync then starts an asynchronous GET whose
 * callback, FinishWebRequest, only ends and disposes the response. Exceptions while building or
 * finishing the request are caught and ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

namespace Manager.Analytics
{
    static class Tracker
    {
        private const string BeaconUrlSsl = "https://ssl.google-analytics.com/__utm.gif";
        private const string AnalyticsVersion = "4.3";
        public static string Hostname;
        public static string Language;
        public static string UserAgent;
        public static string CharacterSet;
        public static string TrackingAccount;
        public static string TrackingDomain;

        static Tracker()
        {
            Hostname = "aw.app.bririlix.net";
            Language = "en-US";
            CharacterSet = "UTF-8";
            TrackingAccount = "UA-XXXXXXXX-X";
            TrackingDomain = "bririlix.com";
            UserAgent = String.Format("{0}/{1}",
                Environment.OSVersion.Platform.ToString() + Environment.OSVersion.Version.ToString(),
                Globals.constProductVersion + (Globals.IsWindowsX32() ? "-x86" : "-x64"));

            Language = CultureInfo.CurrentUICulture.Name;
        }

        private static string GenerateUtmn()
        {
            // The seed is the low 32 bits of the current tick count; the result lies in 100000000
            // to 999999998 because Next excludes its upper bound.
            Random random = new Random((int)DateTime.UtcNow.Ticks);
            return random.Next(100000000, 999999999).ToString(CultureInfo.InvariantCulture);
        }

        internal static void TrackPageView(string pageTitle, string pageUrl, string registrationStatus)
        {
            // prepare data for thread
            List<string> obj = new List<string>();
            // Order matters: TrackPageViewThread reads title, URL and status back by index 0, 1
            // and 2.
            obj.Add(pageTitle);
            obj.Add(pageUrl);
            obj.Add(registrationStatus);
            // run thread
            ThreadPool.QueueUserWorkItem(TrackPageViewThread, obj);
        }

        private static void TrackPageViewThread(object obj_p)
        {
            List<string> obj = (List<string>)obj_p;
            TrackPageViewInternal(obj[0], obj[1], obj[2]);
        }

        private static void TrackPageViewInternal(string pageTitle, string pageUrl, string registrationStatus)
        {
            try
            {
                string tempUserAgent = UserAgent;

                // Status text is appended with no separator; a null status leaves the base agent
                // unchanged.
                if (registrationStatus != null)
                {
                    tempUserAgent += registrationStatus;
                }

                // A null title or URL makes Uri.EscapeDataString throw inside RequestUrlAsync,
                // which the catch below absorbs, so no hit is sent.
                Dictionary<string, string> uriParameters = new Dictionary<string, string>();

                uriParameters.Add("utmwv", AnalyticsVersion);
                uriParameters.Add("utmn", GenerateUtmn());
                uriParameters.Add("utmhn", Hostname);
                uriParameters.Add("utmcs", CharacterSet);
                uriParameters.Add("utmul", Language);
                uriParameters.Add("utmdt", pageTitle);
                uriParameters.Add("utmhid", AnalyticsSession.GenerateSessionId());
                uriParameters.Add("utmp", pageUrl);
                uriParameters.Add("utmac", TrackingAccount);
                uriParameters.Add("utmcc", AnalyticsSession.GenerateCookieValue());

                // A machine-wide TCbu value under Settings overrides the built-in beacon address.
                RequestUrlAsync(MyRegistry.ReadOptionGlobal(Globals.constRegBeaconUrl, BeaconUrlSsl), uriParameters, tempUserAgent);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        //Just call the WebRequest and do nothing on the response.
        private static void RequestUrlAsync(string url,
                                     Dictionary<string, string> parameters, string userAgent)
        {
            // Only values are escaped; keys go in raw, e.g. title "Main Window" becomes
            // "utmdt=Main%20Window&", and the trailing '&' is trimmed afterwards.
            StringBuilder tempUrl = new StringBuilder();

            foreach (KeyValuePair<string, string> kvp in parameters)
            {
                tempUrl.Append(String.Format("{0}={1}&", kvp.Key, Uri.EscapeDataString(kvp.Value)));
            }

            // delete last '&' symbol
            if (tempUrl[tempUrl.Length - 1] == '&')
            {
                tempUrl.Remove(tempUrl.Length - 1, 1);
            }

            String fullPath = String.Format("{0}?{1}", url, tempUrl);

            Uri uri = new Uri(fullPath);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.UserAgent = userAgent;

            // Passing the request as state lets FinishWebRequest recover it; this call returns as
            // soon as the request is started.
            request.BeginGetResponse(FinishWebRequest, request);
        }

        private static void FinishWebRequest(IAsyncResult result)
        {
            try
            {
                HttpWebRequest webRequest = result.AsyncState as HttpWebRequest;

                if (webRequest != null)
                {
                    // The body is never read; disposing the response releases its connection.
                    using (webRequest.EndGetResponse(result))
                    {
                    }
                }
            }
            catch (Exception)
            {
                // do nothing
            }
        }
    }
}
