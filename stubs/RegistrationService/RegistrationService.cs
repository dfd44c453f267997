// Stand-in for the vendor's registration server, a licence server that can't be had here: it hosts
// IBGSRegistrationService with WCF over basicHttpBinding and refuses every call. It issues no key.
using System;
using System.ServiceModel;
using System.Threading;
using License.TELVOTRORegistrationService;

namespace RegistrationService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class RegistrationService : IBGSRegistrationService
    {
        /// <summary>
        /// Runs the stand-in at the address on the command line until it is ended.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: mono RegistrationService.exe http://127.0.0.1:<port>/RegistrationService");
                Environment.Exit(2);
            }

            using (ServiceHost host = Start(args[0]))
            {
                Console.WriteLine("Registration service stand-in at " + args[0] + ", refusing every call; end it with Ctrl+C.");
                Thread.Sleep(Timeout.Infinite);
            }
        }


        /// <summary>
        /// Opens the stand-in at the address.
        /// </summary>
        /// <param name="address">Loopback address, such as http://127.0.0.1:8733/RegistrationService.</param>
        /// <returns>The open host; closing it ends the stand-in.</returns>
        public static ServiceHost Start(string address)
        {
            ServiceHost host = new ServiceHost(new RegistrationService());
            host.AddServiceEndpoint(typeof(IBGSRegistrationService), new BasicHttpBinding(), address);
            host.Open();
            return host;
        }


        /// <returns>An empty registered key: no serial key is registered.</returns>
        public string registerNew(string serialKey, string softwareID, string encryptedSoftwareHardwareID, string versionNr, bool isTrial)
        {
            Console.WriteLine("refused registerNew: serial key " + serialKey + ", software " + softwareID);
            return "";
        }


        /// <summary>
        /// Throws a fault: no expiration date is kept.
        /// </summary>
        public void setExpirationDate(string licenseKey, string softwareID, string date)
        {
            Console.WriteLine("refused setExpirationDate: software " + softwareID + ", date " + date);
            throw new FaultException("The registration service stand-in refuses every call.");
        }
    }
}
