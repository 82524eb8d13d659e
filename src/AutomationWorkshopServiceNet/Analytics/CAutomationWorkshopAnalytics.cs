/*
 * Lets COM clients record a page view: TrackPageView passes the title, URL and registration status
 * to Tracker, which sends the hit on a pool thread, then returns 777 and leaves result and
 * errorText untouched.
 */
using System;
using System.Runtime.InteropServices;

using Manager;
using Manager.Analytics;

using AutomationWorkshopCompression;

namespace AutomationWorkshopServiceNet.Analytics
{
  [ComVisible(true),
   Guid("449F966D-62AB-4B79-AE1A-4CC6BEA93A66"),
   ClassInterface(ClassInterfaceType.None)]
  public class CAutomationWorkshopAnalytics : IAutomationWorkshopAnalytics
  {

      public int TrackPageView(ref int result, ref String errorText, String pageTitle, String pageUrl, string registrationStatus)
      {
          Tracker.TrackPageView(pageTitle, pageUrl, registrationStatus);
          return 777;
      }
  }
}
