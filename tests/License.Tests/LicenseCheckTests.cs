/*
 * Tests License without a registration service. The cases are an absent license file, an
 * unencrypted one, a registration file read back, the trial length taken from a serial key, and
 * the key symbol precheck.
 */
using System.IO;
using System.Linq;
using LicenseNS;
using Xunit;

namespace License.Tests
{
    public class LicenseCheckTests
    {
        [Fact]
        public void CheckLicenseWithoutLicenseFileGivesMissingFile()
        {
            // A random name in the temp folder that is never created, so no license file exists.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Assert.Equal(LicenseResult.MISSING_FILE, new LicenseNS.License("4711", file, "1.0", true).checkLicense());
        }

        [Fact]
        public void CheckLicenseOnFileThatIsNotAnEncryptedLicenseGivesMissingFile()
        {
            string file = Path.GetTempFileName();
            // Plain text rather than CryptoWriter output, which the test expects to be reported
            // like an absent file.
            File.WriteAllText(file, "key-license-id\nnot encrypted\n");

            Assert.Equal(LicenseResult.MISSING_FILE, new LicenseNS.License("4711", file, "1.0", true).checkLicense());
        }

        [Fact]
        public void RegistrationFileReadsBackAsWrongLicenseOfThreeParts()
        {
            string file = Path.GetTempFileName();
            LicenseNS.License license = new LicenseNS.License("4711", file, "1.0", true);
            string licenseInfo;

            // The file written by createRegistrationFile reads back as WRONG. Its licenseInfo has
            // three parts joined by '-', starting with the serial key and the software ID.
            LicenseNS.License.createRegistrationFile("KEY123", "4711", file);

            Assert.Equal(LicenseResult.WRONG, license.checkLicenseFile(file, out licenseInfo));
            string[] parts = licenseInfo.Split('-');
            Assert.Equal(3, parts.Length);
            Assert.Equal(new[] { "KEY123", "4711" }, parts.Take(2));
        }

        [Fact]
        public void DynamicTrialDurationTakesTheDaysOfAKeyEndingInLD()
        {
            int days = LicenseNS.License.TOTAL_DAYS_OF_TRIAL;
            try
            {
                // ABC123LD0045 ends in LD and 0045, which gives 45 days.
                LicenseNS.License.DynamicTrialDuration("ABC123LD0045");
                Assert.Equal(45, LicenseNS.License.TOTAL_DAYS_OF_TRIAL);

                // A count of 0000, or a key without LD, leaves the 45 days unchanged.
                LicenseNS.License.DynamicTrialDuration("ABC123LD0000");
                LicenseNS.License.DynamicTrialDuration("ABC1230012");
                Assert.Equal(45, LicenseNS.License.TOTAL_DAYS_OF_TRIAL);
            }
            finally
            {
                // TOTAL_DAYS_OF_TRIAL is static, so it is restored for the tests that follow.
                LicenseNS.License.TOTAL_DAYS_OF_TRIAL = days;
            }
        }

        [Fact]
        public void PrecheckKeyTakesLettersAndDigitsOnly()
        {
            Assert.True(LicenseNS.License.precheckKey("Abc123XYZ"));
            // '-' is neither a letter nor a digit.
            Assert.False(LicenseNS.License.precheckKey("ABC-123"));
        }
    }
}
