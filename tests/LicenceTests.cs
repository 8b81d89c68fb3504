/*
 * Runs the three licence checkers HaspCheck, SentinelCheck and WebLicense as separate programs and
 * compares their exit codes with Programs.Code of the program number they were given. With no key,
 * and with Class1 above returning 0 from login, LCheck and logout and false from ymd, every real
 * check returns the negated code. Malformed argument lists return 0. /SET stores the registration
 * under the current user's registry key.
 */
using Microsoft.Win32;
using Xunit;

// 002, 003 and 005: with no key and a refusing licence server every check fails with the negative code.
public class LicenceTests
{
    [Fact]
    public void HaspCheckWithoutKeyFails()
    {
        Assert.Equal(-Programs.Code(21), Programs.Run("HaspCheck.exe", "/IN 21 1 0"));
        // The /OUT request fails the same way as /IN, with the number it was given, 500.
        Assert.Equal(-Programs.Code(500), Programs.Run("HaspCheck.exe", "/OUT 500 1 0"));
    }

    [Fact]
    public void HaspCheckShowsItsBoxWithFlag1()
    {
        // With a final flag of 1 the failure also shows a box, which RunClosingBox closes. The
        // exit code stays the same.
        Assert.Equal(-Programs.Code(21), Programs.RunClosingBox("HaspCheck.exe", "/IN 21 1 1"));
    }

    [Fact]
    public void CheckersAnswer0ToBadArguments()
    {
        // A missing last argument, a non-numeric program number and an unknown command all return
        // 0 rather than a code.
        Assert.Equal(0, Programs.Run("HaspCheck.exe", "/IN 21 1"));
        Assert.Equal(0, Programs.Run("HaspCheck.exe", "/IN x 1 0"));
        Assert.Equal(0, Programs.Run("HaspCheck.exe", "/XX 21 1 0"));
        Assert.Equal(0, Programs.Run("SentinelCheck.exe", "/CHK 100 S"));
        Assert.Equal(0, Programs.Run("WebLicense.exe", "/CHK 100 S 4 VOL4Z name uid pw 0"));
        Assert.Equal(0, Programs.Run("WebLicense.exe", "/CHK x S 4 VOL4Z name uid pw 0 0"));
    }

    [Fact]
    public void SentinelCheckWithoutKeyWarnsAndFails()
    {
        Assert.Equal(-Programs.Code(100), Programs.RunClosingBox("SentinelCheck.exe", "/CHK 100 SERIAL000001 0"));
    }

    [Fact]
    public void WebLicenseStoresRegistrationAndServerRefuses()
    {
        const string key = "Software\\GARDENIA Applications\\GARDENIALicense";
        // /SET returns the positive code and stores NAME, UID, PDC and PKEY. PDC is 6, the length
        // of the password given.
        Assert.Equal(Programs.Code(100), Programs.Run("WebLicense.exe", "/SET 100 S1 4 VOL4Z taro u01 secret 0 0"));
        using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(key))
        {
            Assert.Equal("taro", rk.GetValue("NAME"));
            Assert.Equal("u01", rk.GetValue("UID"));
            Assert.Equal(6, rk.GetValue("PDC"));
            Assert.Equal("5ebe2294ecd0e0f08eab7690d2a6ee69", rk.GetValue("PKEY"));
        }
        // the password given as pdc asterisks keeps the stored key
        Assert.Equal(Programs.Code(100), Programs.Run("WebLicense.exe", "/SET 100 S1 4 VOL4Z jiro u02 ****** 6 0"));
        using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(key))
        {
            Assert.Equal("jiro", rk.GetValue("NAME"));
            // After the second /SET the name is replaced but PKEY is still the value stored by the
            // first.
            Assert.Equal("5ebe2294ecd0e0f08eab7690d2a6ee69", rk.GetValue("PKEY"));
        }
        foreach (string cmd in new[] { "/IN", "/CHK", "/OUT", "/YMD" })
        {
            // Each of /IN, /CHK, /OUT and /YMD reaches Class1, which refuses, so each returns the
            // negated code.
            Assert.Equal(-Programs.Code(100), Programs.Run("WebLicense.exe", cmd + " 100 S1 4 VOL4Z jiro u02 secret 6 0"));
        }
    }
}
