using System.IO;
using LicenseNS;
using Xunit;

namespace License.Tests
{
    public class LicenseCheckTests
    {
        [Fact]
        public void CheckLicenseWithoutLicenseFileGivesMissingFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

            Assert.Equal(LicenseResult.MISSING_FILE, new LicenseNS.License("4711", file, "1.0", true).checkLicense());
        }

        [Fact]
        public void CheckLicenseOnFileThatIsNotAnEncryptedLicenseGivesMissingFile()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "key-license-id\nnot encrypted\n");

            Assert.Equal(LicenseResult.MISSING_FILE, new LicenseNS.License("4711", file, "1.0", true).checkLicense());
        }
    }
}
