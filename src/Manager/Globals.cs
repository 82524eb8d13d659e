using Microsoft.Win32;
using System;
using System.Globalization;
using System.Security.Principal;

namespace Manager
{
    public static class Globals
    {
        public const int constProductVersionInt1 = 2;
        public const int constProductVersionInt2 = 4;
        public const int constProductVersionInt3 = 0;
        public const int constProductVersionInt4 = 0;
        public readonly static string constProductVersion = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", constProductVersionInt1, constProductVersionInt2, constProductVersionInt3, constProductVersionInt4);
        public readonly static string constProductVersionShort = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", constProductVersionInt1, constProductVersionInt2, constProductVersionInt3);

        public const string constRegCurrentSession = "TCcs";
        public const string constRegTCcs = "";
        public const string constRegFirstVisit = "TCfv";
        public const string constRegTCfv = "";
        public const string constRegPreviousVisit = "TCpv";
        public const string constRegTCpv = "";
        public const string constRegBeaconUrl = "TCbu";

        public const string constRegRoot = @"Software\bririlix software\Automation Workshop";

        public const string constRegSettings = @"Settings";
        public const string constRegSettingsAdmin = @"Settings\Admin";

        private static OperatingSystem osInfo = Environment.OSVersion;

        public static Boolean IsWindows2000()
        {
            // NT 5.0 is Windows 2000, so 5.1 or 6.0 return false.
            if (osInfo.Platform == PlatformID.Win32NT && osInfo.Version.Major == 5 && osInfo.Version.Minor == 0)
            {
                return true;
            }

            return false;
        }

        public static Boolean IsWindowsVistaOrAbove()
        {
            // Any NT major version of 6 or higher passes, e.g. 6.0 or 10.0.
            return (osInfo.Platform == PlatformID.Win32NT && osInfo.Version.Major >= 6);
        }

        public static Boolean IsWindowsX32()
        {
            // Always false, so GetWindowsArchitecture returns "64" and the tracker user agent ends
            // in "-x64".
            return false;
        }

        public static string GetWindowsArchitecture()
        {
            if (IsWindowsX32())
            {
                return "32";
            }

            return "64";
        }
    }
}
