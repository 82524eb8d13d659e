/*
 * Runs one TrackPageView end to end against a local HttpListener standing in for the beacon
 * server, with visit history preset in the machine-wide settings. Then checks the beacon's query
 * string and user agent, and that the stored session counter and previous-visit time advanced.
 */
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using AutomationWorkshopServiceNet.Analytics;
using Manager;
using Xunit;

namespace AutomationWorkshopServiceNet.Tests
{
    public class TrackPageViewTests
    {
        [Fact]
        public async Task PageViewReachesTheBeaconUrlWithTheVisitHistory()
        {
            // Port 0 lets the OS pick a free loopback port; the probe is stopped so HttpListener
            // can bind that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            string prefix = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();

            using (HttpListener listener = new HttpListener())
            {
                listener.Prefixes.Add(prefix);
                listener.Start();
                // Stored before AnalyticsSession first loads in this process.
                MyRegistry.WriteOptionGlobal(Globals.constRegBeaconUrl, prefix + "__utm.gif");
                MyRegistry.WriteOptionGlobal(Globals.constRegFirstVisit, 1000);
                MyRegistry.WriteOptionGlobal(Globals.constRegPreviousVisit, 2000);
                MyRegistry.WriteOptionGlobal(Globals.constRegCurrentSession, 41);

                IAutomationWorkshopAnalytics analytics = new CAutomationWorkshopAnalytics();
                int result = 0;
                string errorText = "";
                Assert.Equal(777, analytics.TrackPageView(ref result, ref errorText, "Main page", "/main?x=1", "-registered"));

                Task<HttpListenerContext> hit = listener.GetContextAsync();
                // The beacon is sent after TrackPageView returns, so the hit is awaited with a
                // 10-second limit.
                Assert.True(await Task.WhenAny(hit, Task.Delay(10000)) == hit, "no beacon received");
                HttpListenerContext context = await hit;
                HttpListenerRequest request = context.Request;
                context.Response.Close();

                Assert.Equal("4.3", request.QueryString["utmwv"]);
                Assert.Equal("Main page", request.QueryString["utmdt"]);
                Assert.Equal("/main?x=1", request.QueryString["utmp"]);
                Assert.EndsWith("-x64-registered", request.UserAgent);
                // __utma=1.visitor.first.previous.current.count;...
                string[] utma = request.QueryString["utmcc"].Split(';')[0].Split('.');
                // Indexes 2, 3 and 5 are the first visit, previous visit and count: the stored
                // session 41 is sent as count 42.
                Assert.Equal(new[] { "1000", "2000", "42" }, new[] { utma[2], utma[3], utma[5] });
                Assert.Equal(42, MyRegistry.ReadOptionGlobal(Globals.constRegCurrentSession, 0));
                // The current-visit time sent in this beacon becomes the stored previous visit for
                // the next one.
                Assert.Equal(int.Parse(utma[4]), MyRegistry.ReadOptionGlobal(Globals.constRegPreviousVisit, 0));
            }
        }
    }
}
