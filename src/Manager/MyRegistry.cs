/*
 * Reads and writes typed option values (string, bool, int, byte array, and long as text) under
 * constRegRoot in the registry. Overloads without Global use the current user hive, Global ones
 * the local machine hive, and most default to the Settings subkey. Each public overload passes
 * through a private four-argument version that joins root and subkey, opens the key and disposes
 * it. Reads catch every exception and fall back to the default, while writes let exceptions, such
 * as a denied machine-wide write, reach the caller.
 */
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Security;
using System.Security.Principal;

namespace Manager
{
    static class MyRegistry
    {
        /// <summary>
        /// This flag is set and restored around writes by callers; no method of this class reads
        /// it.
        /// </summary>
        public static bool temporarlyDisableErrors = false;

        /// <summary>
        /// writes string value to registry - to current user or local machine
        /// </summary>
        private static void WriteOption_LocalRegistry(String name, String value, String subKey_p, bool currentUser)
        {
            // An empty subKey_p targets the root key itself; "Settings" gives constRegRoot +
            // "\Settings". A null subKey_p throws here, and nothing in the write path catches it.
            String keyPath = Globals.constRegRoot;
            if (subKey_p.Length > 0)
            {
                keyPath = keyPath + @"\" + subKey_p;
            }

            RegistryKey subKey;

            if (currentUser)
            {
                // CreateSubKey opens the key for writing and creates any missing levels of the
                // path, so a write succeeds even when no key exists yet.
                subKey = Registry.CurrentUser.CreateSubKey(keyPath);
            }
            else
            {
                subKey = Registry.LocalMachine.CreateSubKey(keyPath);
            }

            // The key handle is disposed even if SetValue throws.
            using (subKey)
            {
                // Stored as a registry string; a null value makes SetValue throw.
                subKey.SetValue(name, value, RegistryValueKind.String);
            }
        }

        private static void WriteOption(String name, String value, String subKey_p, bool currentUser)
        {
            // Each WriteOption overload only forwards: the public ones pick hive and subkey, and
            // this layer hands off to WriteOption_LocalRegistry.
            WriteOption_LocalRegistry(name, value, subKey_p, currentUser);
        }

        private static void WriteOption(String name, String value, String subKey_p)
        {
            WriteOption(name, value, subKey_p, true);
        }

        /// <summary>
        /// writes registry options, in the Settings key, with string value
        /// </summary>
        public static void WriteOption(String name, String value)
        {
            // Writes to the current user's Settings key, creating it if needed.
            WriteOption(name, value, Globals.constRegSettings);
        }

        public static void WriteOptionGlobal(String name, String value)
        {
            // Goes to the local machine hive under Settings, which usually needs elevated rights;
            // without them the exception reaches the caller.
            WriteOption(name, value, Globals.constRegSettings, false);
        }

        /// <summary>
        /// Read string value from either current user or local machine
        /// </summary>
        public static String ReadValue(String name, String defaultValue, String subKey, bool currentUser)
        {
            // Unlike ReadOption, subKey is a path from the hive root and is not joined to
            // constRegRoot. A missing key, a missing value, a non-string value (the cast throws)
            // or any access error all return defaultValue.
            try
            {
                RegistryKey subKey2;
                if (currentUser)
                {
                    subKey2 = Registry.CurrentUser.OpenSubKey(subKey);
                }
                else
                {
                    subKey2 = Registry.LocalMachine.OpenSubKey(subKey);
                }

                if (subKey2 == null)
                {
                    return defaultValue;
                }

                using (subKey2)
                {
                    // GetValue hands back defaultValue when the name is absent.
                    return (String)subKey2.GetValue(name, defaultValue);
                }
            }
            catch (Exception)
            {
                // Possibly a security exception, go with default value
            }

            return defaultValue;
        }
        /// <summary>
        /// Read string value from local user or local computer
        /// </summary>
        private static String ReadOption(String name, String defaultValue, String subKey_p, bool currentUser)
        {
            // The whole lookup sits in the try, so even a null subKey_p yields the default instead
            // of throwing.
            try
            {
                String keyPath = Globals.constRegRoot;
                if (subKey_p.Length > 0)
                {
                    keyPath = keyPath + @"\" + subKey_p;
                }

                RegistryKey subKey;
                if (currentUser)
                {
                    subKey = Registry.CurrentUser.OpenSubKey(keyPath);
                }
                else
                {
                    subKey = Registry.LocalMachine.OpenSubKey(keyPath);
                }

                if (subKey == null)
                {
                    // A key that does not exist returns the default rather than an error.
                    return defaultValue;
                }

                using (subKey)
                {
                    // A value stored as a DWORD or binary fails this cast and falls through to the
                    // default.
                    return (String)subKey.GetValue(name, defaultValue);
                }
            }
            catch (Exception)
            {
                // Possibly a security exception, go with default value
            }

            return defaultValue;
        }

        public static String ReadOption(String name, String defaultValue, String subKey_p)
        {
            return ReadOption(name, defaultValue, subKey_p, true);
        }

        public static String ReadOption(String name, String defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings);
        }

        public static String ReadOptionGlobal(String name, String defaultValue)
        {
            // Reads only the local machine Settings key; a per-user value of the same name is not
            // consulted.
            return ReadOption(name, defaultValue, Globals.constRegSettings, false);
        }

        /// <summary>
        /// Here subkey is relative to constRegRoot, e.g. "Settings\Admin", unlike ReadValue's full
        /// path.
        /// </summary>
        public static String ReadOptionGlobal(String name, String defaultValue, String subkey)
        {
            return ReadOption(name, defaultValue, subkey, false);
        }

        /// <summary>
        /// WriteOption a bool value to either current user or local machine
        /// </summary>
        private static void WriteOption(String name, bool value, String subKey_p, bool currentUser)
        {
            WriteOption_LocalRegistry(name, value, subKey_p, currentUser);
        }

        /// <summary>
        /// writes a bool value to current user or local machine - different Registry Keys could be used
        /// </summary>
        private static void WriteOption_LocalRegistry(String name, bool value, String subKey_p, bool currentUser)
        {
            // Same path rules as the string writer: an empty subKey_p means the root key, and a
            // null one throws to the caller.
            String keyPath = Globals.constRegRoot;
            if (subKey_p.Length > 0)
            {
                keyPath = keyPath + @"\" + subKey_p;
            }

            RegistryKey subKey;

            if (currentUser)
            {
                subKey = Registry.CurrentUser.CreateSubKey(keyPath);
            }
            else
            {
                subKey = Registry.LocalMachine.CreateSubKey(keyPath);
            }

            using (subKey)
            {
                // True is stored as DWORD 1 and false as 0, matching what the bool reader expects.
                subKey.SetValue(name, (value ? 1 : 0), RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// writes a bool value to current user
        /// </summary>
        public static void WriteOption(String name, bool value, String subKey_p)
        {
            WriteOption(name, value, subKey_p, true);
        }

        public static void WriteOption(String name, bool value)
        {
            WriteOption(name, value, Globals.constRegSettings);
        }

        public static void WriteOptionGlobal(String name, bool value)
        {
            WriteOption(name, value, Globals.constRegSettings, false);
        }

        /// <summary>
        /// Read value option from local machine or current user
        /// </summary>
        private static bool ReadOption(String name, bool defaultValue, String subKey_p, bool currentUser)
        {
            // Same lookup as the string reader, so any failure, including a null subKey_p, returns
            // defaultValue.
            try
            {
                String keyPath = Globals.constRegRoot;
                if (subKey_p.Length > 0)
                {
                    keyPath = keyPath + @"\" + subKey_p;
                }

                RegistryKey subKey;
                if (currentUser)
                {
                    subKey = Registry.CurrentUser.OpenSubKey(keyPath);
                }
                else
                {
                    subKey = Registry.LocalMachine.OpenSubKey(keyPath);
                }

                if (subKey == null)
                {
                    return defaultValue;
                }

                using (subKey)
                {
                    // The default is passed as 1 or 0 so a missing name decodes to it; any nonzero
                    // DWORD reads as true, e.g. 2. A value of another kind fails the unboxing cast
                    // and the catch returns defaultValue.
                    int res = (Int32)subKey.GetValue(name, defaultValue ? 1 : 0);

                    return res != 0;
                }
            }
            catch (Exception)
            {
                // Possibly a security exception, go with default value
            }

            return defaultValue;
        }

        public static bool ReadOption(String name, bool defaultValue, String subKey_p)
        {
            return ReadOption(name, defaultValue, subKey_p, true);
        }

        public static bool ReadOption(String name, bool defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings);
        }

        public static bool ReadOptionGlobal(String name, bool defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings, false);
        }

        /// <summary>
        /// WriteOption an integer value to either current user or local machine
        /// </summary>
        private static void WriteOption(String name, int value, String subKey_p, bool currentUser)
        {
            WriteOption_LocalRegistry(name, value, subKey_p, currentUser);
        }

        /// <summary>
        /// writes an integer value to current user or local machine - different Registry Keys could be used
        /// </summary>
        private static void WriteOption_LocalRegistry(String name, int value, String subKey_p, bool currentUser)
        {
            String keyPath = Globals.constRegRoot;
            if (subKey_p.Length > 0)
            {
                keyPath = keyPath + @"\" + subKey_p;
            }

            RegistryKey subKey;

            if (currentUser)
            {
                subKey = Registry.CurrentUser.CreateSubKey(keyPath);
            }
            else
            {
                subKey = Registry.LocalMachine.CreateSubKey(keyPath);
            }

            using (subKey)
            {
                // A DWORD holds the full 32 bits, so negative numbers such as -1 read back
                // unchanged through the int reader.
                subKey.SetValue(name, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// writes an integer value to current user
        /// </summary>
        public static void WriteOption(String name, int value, String subKey_p)
        {
            WriteOption(name, value, subKey_p, true);
        }

        public static void WriteOption(String name, int value)
        {
            WriteOption(name, value, Globals.constRegSettings);
        }

        public static void WriteOptionGlobal(String name, int value)
        {
            // AnalyticsSession stores its session count and visit times through this machine-wide
            // path.
            WriteOption(name, value, Globals.constRegSettings, false);
        }

        /// <summary>
        /// Read integer value from local machine or current user
        /// </summary>
        private static int ReadOption(String name, int defaultValue, String subKey_p, bool currentUser)
        {
            try
            {
                String keyPath = Globals.constRegRoot;
                if (subKey_p.Length > 0)
                {
                    keyPath = keyPath + @"\" + subKey_p;
                }

                RegistryKey subKey;
                if (currentUser)
                {
                    subKey = Registry.CurrentUser.OpenSubKey(keyPath);
                }
                else
                {
                    subKey = Registry.LocalMachine.OpenSubKey(keyPath);
                }

                if (subKey == null)
                {
                    return defaultValue;
                }

                using (subKey)
                {
                    // Unboxing needs a stored DWORD; a string or 64-bit value throws and yields
                    // defaultValue.
                    return (Int32)subKey.GetValue(name, defaultValue);
                }
            }
            catch (Exception)
            {
                // Possibly a security exception, go with default value
            }

            return defaultValue;
        }

        public static int ReadOption(String name, int defaultValue, String subKey_p)
        {
            return ReadOption(name, defaultValue, subKey_p, true);
        }

        public static int ReadOption(String name, int defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings);
        }

        public static int ReadOptionGlobal(String name, int defaultValue)
        {
            // AnalyticsSession reads its counters through this overload, so a missing or non-DWORD
            // value gives the default it passes, such as the current Unix time.
            return ReadOption(name, defaultValue, Globals.constRegSettings, false);
        }

        /// <summary>
        ///  WriteOption a byte array value to either current user or local machine
        /// </summary>
        private static void WriteOption(String name, byte[] value, String subKey_p, bool currentUser)
        {
            WriteOption_LocalRegistry(name, value, subKey_p, currentUser);
        }

        /// <summary>
        /// writes a byte array value to current user or local machine - different Registry Keys could be used
        /// </summary>
        private static void WriteOption_LocalRegistry(String name, byte[] value, String subKey_p, bool currentUser)
        {
            String keyPath = Globals.constRegRoot;
            if (subKey_p.Length > 0)
            {
                keyPath = keyPath + @"\" + subKey_p;
            }

            RegistryKey subKey;

            if (currentUser)
            {
                subKey = Registry.CurrentUser.CreateSubKey(keyPath);
            }
            else
            {
                subKey = Registry.LocalMachine.CreateSubKey(keyPath);
            }

            using (subKey)
            {
                // Stored as raw bytes; a null array makes SetValue throw.
                subKey.SetValue(name, value, RegistryValueKind.Binary);
            }
        }

        /// <summary>
        /// writes a byte array value to current user
        /// </summary>
        public static void WriteOption(String name, byte[] value, String subKey_p)
        {
            WriteOption(name, value, subKey_p, true);
        }

        public static void WriteOption(String name, byte[] value)
        {
            WriteOption(name, value, Globals.constRegSettings);
        }

        public static void WriteOptionGlobal(String name, byte[] value)
        {
            WriteOption(name, value, Globals.constRegSettings, false);
        }

        public static void WriteOptionGlobalAdmin(String name, byte[] value)
        {
            // Targets Settings\Admin under the local machine root rather than Settings.
            WriteOption(name, value, Globals.constRegSettingsAdmin, false);
        }

        /// <summary>
        /// Read byte array value from local machine or current user
        /// </summary>
        private static byte[] ReadOption(String name, byte[] defaultValue, String subKey_p, bool currentUser)
        {
            try
            {
                String keyPath = Globals.constRegRoot;
                if (subKey_p.Length > 0)
                {
                    keyPath = keyPath + @"\" + subKey_p;
                }

                RegistryKey subKey;
                if (currentUser)
                {
                    subKey = Registry.CurrentUser.OpenSubKey(keyPath);
                }
                else
                {
                    subKey = Registry.LocalMachine.OpenSubKey(keyPath);
                }

                if (subKey == null)
                {
                    return defaultValue;
                }

                using (subKey)
                {
                    // A value of another kind fails the cast and yields defaultValue.
                    return (byte[])subKey.GetValue(name, defaultValue);
                }
            }
            catch (Exception)
            {
                // Possibly a security exception, go with default value
            }

            return defaultValue;
        }

        public static byte[] ReadOption(String name, byte[] defaultValue, String subKey_p)
        {
            return ReadOption(name, defaultValue, subKey_p, true);
        }

        public static byte[] ReadOption(String name, byte[] defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings);
        }

        public static byte[] ReadOptionGlobal(String name, byte[] defaultValue)
        {
            return ReadOption(name, defaultValue, Globals.constRegSettings, false);
        }

        #region Deprecated
        /// <summary>
        /// Longs are kept as invariant-culture decimal text in the user's Settings key, e.g.
        /// 5000000000 is stored as "5000000000", a number a DWORD would not hold.
        /// </summary>
        public static void WriteOptionLong(String name, long value)
        {
            String svalue = value.ToString(CultureInfo.InvariantCulture);
            WriteOption(name, svalue, Globals.constRegSettings);
        }

        public static long ReadOptionLong(String name, long defaultValue)
        {
            // A missing value yields the default's own text, which parses back to the default;
            // unparsable text such as "abc" makes Convert throw and res keeps defaultValue.
            String svalue = ReadOption(name, defaultValue.ToString(), Globals.constRegSettings);
            long res = defaultValue;
            try
            {
                res = Convert.ToInt64(svalue, CultureInfo.InvariantCulture);
            }
            catch
            {
                // ignore
            }
            return res;
        }
        #endregion

    }
}
