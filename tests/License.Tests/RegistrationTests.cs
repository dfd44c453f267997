using System;
using System.IO;
using System.ServiceModel;
using EnvironmentVariables;
using Xunit;

namespace License.Tests
{
    public class RegistrationTests
    {
        [Fact]
        public void RegisterAtTheRefusingServiceFailsAndWritesNoLicenseFile()
        {
            string licenseFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            LicenseNS.License license = new LicenseNS.License("4711", licenseFile, "1.0", true);
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            string licenseInfo;
            bool registered;

            using (ServiceHost host = RegistrationService.RegistrationService.Start(Util.getAvailableRegServiceIPS()[0]))
            {
                Console.SetOut(output);
                try
                {
                    registered = license.register("SERIAL" + Guid.NewGuid().ToString("N"), "4711", out licenseInfo);
                }
                finally
                {
                    Console.SetOut(console);
                }
            }

            Assert.Contains("refused registerNew", output.ToString());
            Assert.False(registered);
            Assert.Null(licenseInfo);
            Assert.False(File.Exists(licenseFile));
        }
    }
}
