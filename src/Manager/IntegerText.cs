/*
 * Formats an integer with the invariant culture, independent of the current locale.
 */
using System;
using System.Globalization;

namespace Manager
{
  public static class IntegerText
  {
    public static String IntToString(int i)
    {
      return i.ToString( CultureInfo.InvariantCulture );
    }

  }
}
