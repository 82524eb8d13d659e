using System;
using System.Runtime.InteropServices;

namespace AutomationWorkshopServiceNet.Analytics
{
  /// <summary>
  /// The COM interface of CAutomationWorkshopAnalytics, which exposes no class interface of its
  /// own; COM clients call it through this.
  /// </summary>
  [ComVisible(true)]
  public interface IAutomationWorkshopAnalytics
  {
      int TrackPageView(ref int result, ref String errorText, String pageTitle, String pageUrl, string registrationStatus);
  }
}
