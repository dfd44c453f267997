using System.ServiceModel;

namespace License.TELVOTRORegistrationService
{
    /// <summary>
    /// The contract of the registration service.
    /// </summary>
    [ServiceContract(ConfigurationName = "TELVOTRORegistrationService.IBGSRegistrationService")]
    public interface IBGSRegistrationService
    {
        [OperationContract]
        string registerNew(string serialKey, string softwareID, string encryptedSoftwareHardwareID, string versionNr, bool isTrial);

        [OperationContract]
        void setExpirationDate(string licenseKey, string softwareID, string date);
    }


    /// <summary>
    /// The client of the registration service, with its endpoint configuration from the host program's App.config.
    /// </summary>
    public class TELVOTRORegistrationServiceClient : ClientBase<IBGSRegistrationService>, IBGSRegistrationService
    {
        /// <summary>
        /// The binding comes from the App.config endpoint named endpointConfigurationName, and
        /// remoteAddress replaces that endpoint's address.
        /// </summary>
        public TELVOTRORegistrationServiceClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Each call goes through the ClientBase channel, so a service fault or a network failure
        /// reaches the caller as an exception.
        /// </summary>
        public string registerNew(string serialKey, string softwareID, string encryptedSoftwareHardwareID, string versionNr, bool isTrial)
        {
            return Channel.registerNew(serialKey, softwareID, encryptedSoftwareHardwareID, versionNr, isTrial);
        }

        public void setExpirationDate(string licenseKey, string softwareID, string date)
        {
            Channel.setExpirationDate(licenseKey, softwareID, date);
        }
    }
}
