/*
 * Runs the License library from the command line and prints the result of each step. It checks the
 * license file for the software ID. If a serial key is given and the check is not VALID, it
 * prechecks the key, sets the trial length from it and registers it. In every case it then shows
 * the trial message.
 */
using System;
using LicenseNS;

namespace Example
{
    /// <summary>
    /// A host program of the License library: it checks the license, registers a serial key and shows the trial dialog.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono Example.exe <softwareID> <licenseFile> [serialKey]");
                // Exit code 2 marks wrong usage, before args[0] and args[1] are read.
                Environment.Exit(2);
            }

            string softwareID = args[0];
            // This static flag is set before the License is built and before ShowTrialMessage is
            // called.
            LicenseNS.License.CHECK_LICENSE_EXPIRATION = true;
            LicenseNS.License license = new LicenseNS.License(softwareID, args[1], "1.0", true);

            LicenseResult result = license.checkLicense();
            Console.WriteLine("checkLicense: " + result);

            // A third argument is used only when the check failed, so a valid license is never
            // registered again.
            if (args.Length > 2 && result != LicenseResult.VALID)
            {
                string serialKey = args[2];

                if (!LicenseNS.License.precheckKey(serialKey))
                    Console.WriteLine("serial key " + serialKey + " has wrong symbols: not registered");
                else
                {
                    LicenseNS.License.DynamicTrialDuration(serialKey);

                    string licenseInfo;
                    bool registered = license.register(serialKey, softwareID, out licenseInfo);
                    Console.WriteLine("register: " + (registered ? "registered, license " + licenseInfo : "not registered"));
                }
            }

            Console.WriteLine("ShowTrialMessage: " + license.ShowTrialMessage("Example"));
        }
    }
}
