/*
 * Checks that MyRegistry writes and reads back string, bool, int and byte-array options in both
 * the per-user store and the machine-wide store (the Global variants), and that a missing value, a
 * missing subkey or a value of another type yields the caller's default. ReadOptionLong must
 * return a value beyond int range and fall back when the stored text is not a number. Also pins
 * the product version strings, the reported Windows architecture, and IntegerText's
 * culture-independent minus sign.
 */
using System.Globalization;
using System.Threading;
using Manager;
using Xunit;

namespace AutomationWorkshopServiceNet.Tests
{
    public class MyRegistryTests
    {
        [Fact]
        public void EachTypeIsReadBackPerUserAndPerMachine()
        {
            MyRegistry.WriteOption("testString", "user text");
            MyRegistry.WriteOption("testBool", true);
            MyRegistry.WriteOption("testInt", -42);
            MyRegistry.WriteOption("testBytes", new byte[] { 1, 2, 3 });
            // Same names as the per-user writes above, so the asserts below also prove the two
            // stores are separate and neither write overwrites the other.
            MyRegistry.WriteOptionGlobal("testString", "machine text");
            MyRegistry.WriteOptionGlobal("testBool", false);
            MyRegistry.WriteOptionGlobal("testInt", 7);
            MyRegistry.WriteOptionGlobal("testBytes", new byte[] { 9 });

            Assert.Equal("user text", MyRegistry.ReadOption("testString", "default"));
            Assert.True(MyRegistry.ReadOption("testBool", false));
            Assert.Equal(-42, MyRegistry.ReadOption("testInt", 0));
            Assert.Equal(new byte[] { 1, 2, 3 }, MyRegistry.ReadOption("testBytes", new byte[0]));
            Assert.Equal("machine text", MyRegistry.ReadOptionGlobal("testString", "default"));
            Assert.False(MyRegistry.ReadOptionGlobal("testBool", true));
            Assert.Equal(7, MyRegistry.ReadOptionGlobal("testInt", 0));
            Assert.Equal(new byte[] { 9 }, MyRegistry.ReadOptionGlobal("testBytes", new byte[0]));
        }

        [Fact]
        public void MissingValueOrValueOfAnotherTypeGivesTheDefault()
        {
            Assert.Equal("default", MyRegistry.ReadOption("testMissing", "default"));
            Assert.Equal(5, MyRegistry.ReadOptionGlobal("testMissing", 5));
            // The third argument names a subkey that does not exist, which must give the default
            // rather than throw.
            Assert.Equal("default", MyRegistry.ReadOption("testMissing", "default", "NoSuchKey"));

            MyRegistry.WriteOption("testIntAsText", 3);
            MyRegistry.WriteOption("testTextAsInt", "3");
            // An int stored under this name is not converted to text; the string overload returns
            // its default instead.
            Assert.Equal("default", MyRegistry.ReadOption("testIntAsText", "default"));
            Assert.Equal(5, MyRegistry.ReadOption("testTextAsInt", 5));
            Assert.True(MyRegistry.ReadOption("testTextAsInt", true));
            Assert.Null(MyRegistry.ReadOption("testIntAsText", (byte[])null));
        }

        [Fact]
        public void ReadOptionLongParsesStoredTextOrGivesTheDefault()
        {
            // 5000000000 exceeds int.MaxValue (2147483647), so this only round-trips through a
            // long path.
            MyRegistry.WriteOptionLong("testLong", 5000000000L);
            MyRegistry.WriteOption("testNotLong", "abc");

            Assert.Equal(5000000000L, MyRegistry.ReadOptionLong("testLong", 1));
            // "abc" does not parse as a long, so the default 1 comes back.
            Assert.Equal(1L, MyRegistry.ReadOptionLong("testNotLong", 1));
        }
    }

    public class GlobalsAndIntegerTextTests
    {
        [Fact]
        public void VersionStringsAndArchitecture()
        {
            Assert.Equal("2.4.0.0", Globals.constProductVersion);
            Assert.Equal("2.4.0", Globals.constProductVersionShort);
            Assert.Equal("64", Globals.GetWindowsArchitecture());
        }

        [Fact]
        public void NegativeNumberKeepsInvariantSignWhateverTheCulture()
        {
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            CultureInfo culture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            culture.NumberFormat.NegativeSign = "~";
            Thread.CurrentThread.CurrentCulture = culture;
            try
            {
                // Confirms the custom culture is in effect for ordinary formatting before
                // IntToString is checked against it.
                Assert.Equal("~5", (-5).ToString());
                Assert.Equal("-5", IntegerText.IntToString(-5));
            }
            finally
            {
                // The culture is restored in finally so a failed assert does not leak "~" into
                // later tests on this thread.
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }
    }
}
