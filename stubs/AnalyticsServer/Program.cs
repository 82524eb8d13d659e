// Stand-in for the outside analytics server that receives Tracker's page-view beacons: it is
// unreachable from here, so this listens on the prefix given on its command line (such as
// http://127.0.0.1:8765/), answers each beacon GET with 200 and prints one line per hit.
using System;
using System.Net;

namespace AnalyticsServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(args.Length > 0 ? args[0] : "http://127.0.0.1:8765/");
            listener.Start();
            Console.WriteLine("listening on {0}", string.Join(" ", listener.Prefixes));

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                HttpListenerRequest request = context.Request;
                Console.WriteLine("hit: title={0} | page={1} | session={2} | cookie={3} | user-agent={4}",
                    request.QueryString["utmdt"], request.QueryString["utmp"], request.QueryString["utmhid"],
                    request.QueryString["utmcc"], request.UserAgent);
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
