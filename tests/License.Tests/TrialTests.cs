/*
 * Tests the trial records kept under the current user's SOFTWARE\Classes key. IsValidLicense
 * creates one subkey per key with a Registered time stamp. It accepts the key again while the
 * stamp is unchanged and rejects it once the stamp is moved. Without a license, getDaysLeft gives
 * the whole trial.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using EnvironmentVariables;
using Xunit;

namespace License.Tests
{
    public class TrialTests
    {
        [Fact]
        public void IsValidLicenseRecordsTheActivationDateAndReadsItBack()
        {
            LicenseNS.License license = new LicenseNS.License("4711", "/nonexistent/license", "1.0", true);
            // A new key on each run makes its record the only new subkey.
            string key = "KEY" + Guid.NewGuid().ToString("N");

            using (RegistryKey classes = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Classes"))
            {
                // The names taken before the call let Except find the created subkey; Single fails
                // if none or several appear.
                string[] before = classes.GetSubKeyNames();
                Assert.True(license.IsValidLicense(key));

                // opened by the path that the library opens it with, ending in '\'
                using (RegistryKey record = classes.OpenSubKey(classes.GetSubKeyNames().Except(before).Single() + @"\", true))
                {
                    DateTime activation = Util.parseDateTimeStampString((string)record.GetValue("Registered"));
                    // The stamp keeps whole seconds, so the one-minute margin covers both the
                    // truncation and the run time.
                    Assert.InRange(activation, DateTime.Now.AddMinutes(-1), DateTime.Now);
                    Assert.True(license.IsValidLicense(key));

                    // a changed activation date no longer fits its checksum
                    record.SetValue("Registered", Util.getTimeStampString(activation.AddDays(-1)));
                    Assert.False(license.IsValidLicense(key));
                }
            }
        }

        [Fact]
        public void DaysLeftWithoutLicenseAreTheWholeTrial()
        {
            LicenseNS.License license = new LicenseNS.License("4711", "/nonexistent/license", "1.0", true);

            Assert.Equal(LicenseNS.License.TOTAL_DAYS_OF_TRIAL, license.getDaysLeft());
        }
    }
}
