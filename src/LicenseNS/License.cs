using System;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using System.Text.RegularExpressions;

using EncryptionFramework;
using License.TELVOTRORegistrationService;
using CryptoStream_NS;
using System.Threading.Tasks;
using Microsoft.Win32;
using EnvironmentVariables;


namespace LicenseNS
{
    /// <summary>
    /// The type LicenseResult is an enumeration to encapulate the different outcome from a license check.
    /// VALID - License is valid permanently or daily time constrained.
    /// EXPIRED - License is expired.
    /// WRONG - License is not valid for any other reason.
    /// NO_CONNECTION - License is not valid due to network error.
    /// MISSING_FILE - License file is not found.
    /// NOT_ACTIVATED - License is not activated in the license file.
    /// </summary>
    public enum LicenseResult { VALID = 0, EXPIRED, WRONG, NO_CONNECTION, MISSING_FILE, NOT_ACTIVATED };

    /// <summary>
    /// The License class encapsulates license validation, expiration checks and product activation.
    /// It communicates with the registration service and identifies the client machine by its
    /// hardware IDs. Only users with a valid license key can apply for product activation.
    /// </summary>
    public class License
    {
        /// <summary>
        /// Matches keys ending in "LD" plus four digits. DynamicTrialDuration reads those four
        /// digits as the trial length in days.
        /// </summary>
        private static readonly Regex TRIALDURATIONREGEX = new Regex(".*LD[0-9]{4}$", RegexOptions.Compiled);
        /// <summary>
        /// Any key that matches this pattern also matches TRIALDURATIONREGEX, because its leading
        /// ".*" absorbs the "UD" part.
        /// </summary>
        private static readonly Regex UPDATEDURATIONREGEX = new Regex(".*UD[0-9]{4}LD[0-9]{4}$", RegexOptions.Compiled);

        /// <summary>
        /// When false, DynamicTrialDuration leaves TOTAL_DAYS_OF_TRIAL unchanged for every key.
        /// </summary>
        private static readonly bool ENABLE_DYNAMIC_LICENSE_DURATION = true;

        /// <summary>
        /// SEED1 seeds getKey and SEED2 seeds getVector for every license file written or read.
        /// Changing either means files written before no longer decode to the same lines.
        /// </summary>
        public static readonly int SEED1 = -709099972;
        public static readonly int SEED2 = 1908397704;

        /// <summary>
        /// LOCKOBJECT
        /// </summary>
        private static readonly Object LOCKOBJECT = new Object();

        /// <summary>
        /// The flag CHECK_LICENSE_EXPIRATION defines whether time based expiration is checked. Default = false
        /// </summary>
        public static bool CHECK_LICENSE_EXPIRATION = false;

        /// <summary>
        /// TOTAL_DAYS_OF_TRIAL holds trial duration N in number of days.
        /// </summary>
        public static int TOTAL_DAYS_OF_TRIAL = 30;

        /// <summary>
        /// instance is the static instance of the License class.
        /// </summary>
        private static License instance = null;

        /// <summary>
        /// The readonly boolean flag ALLOW_USB_LICENSE_KEYS is set to true by default.
        /// </summary>
        private static readonly bool ALLOW_USB_LICENSE_KEYS = true;

        /// <summary>
        /// The constant string REGISTEREDKEY stores the registry key foldername in
        /// Computer\HKEY_CURRENT_USER\SOFTWARE\Classes\{Product Specific String}\Registered
        /// </summary>
        private static string REGISTEREDKEY = "Registered";

        /// <summary>
        /// The constant string CHECKSUMKEY stores the registry key foldername in
        /// Computer\HKEY_CURRENT_USER\SOFTWARE\Classes\{Product Specific String}\Checksum
        /// </summary>
        private static string CHECKSUMKEY = "Checksum";


        /// <summary>
        /// The string SYSID1 stores the machine ID from the CPU Serial number.
        /// </summary>
        private static string SYSID1 = null;

        /// <summary>
        /// The string SYSID2 stores the machine ID from the volume serial number of drive C.
        /// </summary>
        private static string SYSID2 = null;

        /// <summary>
        /// The string SYSID3 stores the machine ID from the Ethernet card MAC address.
        /// </summary>
        private static string SYSID3 = null;

        /// <summary>
        /// The string SYSID4 stores the machine ID from the Motherboard Serial number.
        /// </summary>
        private static string SYSID4 = null;

        /// <summary>
        /// The readonly string LICENSEFILE stores the location of the license file, usually
        /// the user home directory and the file name .PRODUCTID
        /// </summary>
        private readonly string LICENSEFILE;

        /// <summary>
        /// The string softwareID stores the product numeric for which a license check is invoked.
        /// This is necessary to successfully identify the product in the registration service.
        /// </summary>
        private string softwareID;

        /// <summary>
        /// The string encryptedSoftwareHardwareID stores the product ID with the system ID pair,
        /// which is then used in the license file.
        /// </summary>
        private string encryptedSoftwareHardwareID;

        /// <summary>
        /// The string versionNr stores the product version number. It is required for license creation
        /// and product identification.
        /// </summary>
        private string versionNr;

        /// <summary>
        /// The flag isTrial states whether the initialized License class can be activated as
        /// an official release version or not. Normally it affects the entry in the registration
        /// database. The trial is time limited by default.
        /// </summary>
        private bool isTrial;


        /// <summary>
        /// Constructor for the License class. The constructor does not do actual license checks on instantiation.
        /// Individual methods allow to check for license validity. By creating the License class instance
        /// it makes sure that there is only a single License class, such that singleton static reference
        /// can be used in a product.
        /// </summary>
        /// <param name="softwareID">The unique product id number of the software product that gets a license.</param>
        /// <param name="licensePath">Path to the name of the license file.</param>
        /// <param name="versionNr">Product version number.</param>
        /// <param name="isTrial">Flag whether license is a trial-license or a full-license.</param>
        /// <param name="encryptedSoftwareHardwareID">The product id together with a machine id.</param>
        public License(string softwareID, string licensePath, string versionNr, bool isTrial, string encryptedSoftwareHardwareID = null)
        {
            this.softwareID = softwareID;
            this.LICENSEFILE = licensePath;
            this.encryptedSoftwareHardwareID = encryptedSoftwareHardwareID;
            this.versionNr = versionNr;
            this.isTrial = isTrial;
            // Each new instance replaces the static Instance. TrialForm and other static callers
            // therefore see the most recently constructed License.
            instance = this;
        }


        /// <summary>
        /// The static member Instance is the static singleton reference to the License class.
        /// </summary>
        public static License Instance { get { return instance; } }


        /// <summary>
        /// The method checkLicence makes use of the Instance singleton and performs a full license
        /// validation for the locally held license key. An optional updated database check is performed
        /// to compare the local and license key on the registration service.
        /// </summary>
        /// <param name="checkValidityWithServer"></param>
        /// <returns>LicenseResult.VALID if license is valid.</returns>
        public LicenseResult checkLicense(bool checkValidityWithServer = false)
        {
            LicenseResult result = LicenseResult.WRONG;

            // The lock object is static, so concurrent checkLicense calls on any instance run one
            // at a time.
            lock (LOCKOBJECT)
            {

                // read out the license file, if it exist..
                string licenseInfo = null;
                // The configured file is tried first, then a USB key. licenseInfo stays null
                // unless a file was parsed.
                result = this.checkLicenseFile(softwareID, LICENSEFILE, out licenseInfo);

                // if the license is otherwise regular and checks are required locally and with external server
                if (result == LicenseResult.VALID && checkValidityWithServer)
                {
                    // extract the software constant hardware key from the license info...
                    // 99g5d6b2jbr2i7791481313520320.NX.4032-1433dj99e3gn3a261363313411110.EX.0092-1433fi990env3b311373213420850.NX.2853
                    string[] elements = licenseInfo.Split(new char[] { '-' });

                    // Only the first '-' part, the serial key, is sent again. The server's answer
                    // must rebuild exactly the same three-part string, or the result becomes
                    // EXPIRED. register is called with createFile false, so the license file is
                    // not rewritten.
                    string currentLicenseInfo = null;


                    // If every service fails, register throws a NullReferenceException on the null
                    // registered key, and that lands here as NO_CONNECTION. A key mismatch returns
                    // false with a null licenseInfo, which fails Equals and gives EXPIRED.
                    try
                    {
                        // call the registration method...
                        this.register(elements[0], softwareID, out currentLicenseInfo, false);

                        // if the license key is equal then return valid...
                        result = licenseInfo.Equals(currentLicenseInfo) ? LicenseResult.VALID : LicenseResult.EXPIRED;
                    }
                    // license key was not found in the database as it does not exist.
                    catch (Exception)
                    {
                        // connection to service failed? means not valid..
                        result = LicenseResult.NO_CONNECTION;
                    }
                }

                // if license valid and license expiration constraints apply...
                if (result == LicenseResult.VALID && CHECK_LICENSE_EXPIRATION)
                {
                    // if there are still days left, license is valid, otherwise expired..
                    if (getDaysLeft() > 0)
                        result = LicenseResult.VALID;
                    else
                    {
                        // InvalidateLicense makes later getActivationDate calls return
                        // DateTime.MinValue, so the license stays expired on later checks.
                        result = LicenseResult.EXPIRED;
                        InvalidateLicense();
                    }
                }

            } // END lock (LOCKOBJECT)

            return result;
        }


        /// <summary>
        /// The method setExpirationDate adds a date entry of expiration into the database
        /// of the registration server. This method is only effective when the registration
        /// key already exist in the database.
        /// </summary>
        /// <param name="licenseKey">License key for which to change the expiration date.</param>
        /// <param name="softwareID">Product id of the product for which the license is valid.</param>
        /// <param name="date">Expiration date in the form of 'yyyy-MM-dd'.</param>
        public void setExpirationDate(string licenseKey, string softwareID, string date)
        {
            // Fire and forget approach...
            Task.Factory.StartNew(() => threadSetExpirationDate(licenseKey, softwareID, date));
        }


        /// <summary>
        /// The threadable method threadSetExpirationDate calls the registration machine service for updating the
        /// daily update constraint. Not part of main UI thread.
        /// </summary>
        /// <param name="licenseKey">License key for which to change the expiration date.</param>
        /// <param name="softwareID">Product id of the product for which the license is valid.</param>
        /// <param name="date">Expiration date in the form of 'yyyy-MM-dd'.</param>
        private void threadSetExpirationDate(string licenseKey, string softwareID, string date)
        {
            // Services are tried in the order Util returns them, stopping at the first call that
            // does not throw. If all of them fail, the caller is not told.
            string[] ipAddresses = Util.getAvailableRegServiceIPS();
            bool flag = false;

            for (int i = 0; i < ipAddresses.Length && !flag; i++)
            {
                try
                {
                    // The first argument names the endpoint configuration, so that name must exist
                    // in the application config.
                    TELVOTRORegistrationServiceClient regService = new TELVOTRORegistrationServiceClient("BasicHttpBinding_IBGSRegistrationService", ipAddresses[i]);
                    regService.setExpirationDate(licenseKey, softwareID, date);
                    flag = true;
                }
                catch
                { // do nothing
                }

            }
        }


        /// <summary>
        /// If the license key is an extension to a trial-version license then recalculate the trial duration
        /// from the extension machine service.
        /// </summary>
        /// <param name="serialKey"></param>
        public static void DynamicTrialDuration(string serialKey)
        {
            // A null key, or a key not ending in LD plus four digits, leaves TOTAL_DAYS_OF_TRIAL
            // unchanged. The value is static, so it applies to every instance.
            if (ENABLE_DYNAMIC_LICENSE_DURATION && serialKey != null && TRIALDURATIONREGEX.IsMatch(serialKey))
            {
                // A key ending in LD0090 sets 90 days. LD0000 parses to 0 and is ignored by the >
                // 0 test below.
                string numberLP = serialKey.Substring(serialKey.Length - 4, 4);

                int number = 0;
                if (Int32.TryParse(numberLP, out number) && number > 0)
                    License.TOTAL_DAYS_OF_TRIAL = number;
            }
        }


        /// <summary>
        /// The method register registers the license key on the registration database. This method should
        /// not fail, as it contacts multiple different registration service providers. Once the method
        /// succeeds it writes the license file either to a specific location or to the License classes
        /// within whose constructor the location was defined.
        /// </summary>
        /// <param name="serialKey">License key for which to change the expiration date.</param>
        /// <param name="softwareID">Product id of the product for which the license is valid.</param>
        /// <param name="licenseInfo">Returns the entire combined license information with sub-separator '-'.</param>
        /// <param name="licenseFileDest">If specified writes license file in new destination and not in License class defined one.</param>
        /// <returns>Boolean flag that is true if registration was successful.</returns>
        public bool register(string serialKey, string softwareID, out string licenseInfo, bool createFile = true, string licenseFileDest = null, string serviceIP = null)
        {
            // Both arguments must be non-null. Trimming first makes the same key always produce
            // the same encrypted values.
            serialKey = serialKey.Trim();
            softwareID = softwareID.Trim();
            Encryptor encryptor = new Encryptor();

            // see if USB key might be inserted...
            string machineID = getMachineID(softwareID, false);

            // if machine id existing, continue...
            if (!String.IsNullOrEmpty(machineID))
            {
                // encrypt the software hash to generate the product ID..
                string encryptedSoftwareHardwareID = (this.encryptedSoftwareHardwareID != null) ? this.encryptedSoftwareHardwareID : encryptor.encrypt(encryptor.encrypt(softwareID), machineID);

                // A given serviceIP replaces the Util list entirely. Only when it is null is the
                // full list used.
                string[] ipAddresses = new string[] { serviceIP };
                if (serviceIP == null)
                    ipAddresses = Util.getAvailableRegServiceIPS();

                // One client is created per address before any call is made.
                TELVOTRORegistrationServiceClient[] regServices = new TELVOTRORegistrationServiceClient[ipAddresses.Length];
                for (int i = 0; i < ipAddresses.Length; i++)
                {
                    regServices[i] = new TELVOTRORegistrationServiceClient("BasicHttpBinding_IBGSRegistrationService", ipAddresses[i]);
                }

                String registeredKey = null;
                bool flag = false;

                // With CHECK_LICENSE_EXPIRATION off, a registry checksum mismatch is ignored and
                // registration continues. IsValidLicense may also create the registry entries as a
                // side effect.
                if (!IsValidLicense(serialKey))
                {
                    if (CHECK_LICENSE_EXPIRATION)
                    {
                        licenseInfo = null;
                        return false;
                    }
                }


                // contact the server service...
                for (int i = 0; i < regServices.Length && !flag; i++)
                {
                    TELVOTRORegistrationServiceClient regService = regServices[i];

                    try
                    {
                        // receive a constant key from the registration server..
                        registeredKey = regService.registerNew(serialKey, softwareID, encryptedSoftwareHardwareID, versionNr, isTrial);
                        // This works from an existing license file. On a first registration,
                        // before the file below is written, it finds no key and changes nothing.
                        getActivationDate();
                        flag = true;
                    }
                    catch
                    {  // do nothing
                        flag = false;
                    }
                    finally
                    {
                        // Close runs after every attempt, whether or not registerNew threw.
                        regService.Close();
                    }

                }


                // combine the serial key with the registered key to get the final key
                string soloKey = encryptor.encrypt(serialKey, encryptedSoftwareHardwareID);
                string destFile = (licenseFileDest != null) ? licenseFileDest : LICENSEFILE;

                // The server must return exactly encrypt(serialKey, encryptedSoftwareHardwareID),
                // the same test checkLicense later applies to the file. If no service answered,
                // registeredKey is null and this line throws to the caller.
                if (registeredKey.Equals(soloKey))
                {
                    // check whether license can be written...
                    if (createFile)
                    {
                        // dump the license on disk/
                        CryptoWriter fileWriter = new CryptoWriter(getKey(License.SEED1), getVector(License.SEED2), destFile);
                        // Line order is the format LicenseFile reads back: Key, License, ID,
                        // ActivationDate. Reordering these lines breaks every existing file.
                        fileWriter.WriteLine(serialKey);
                        fileWriter.WriteLine(registeredKey);
                        fileWriter.WriteLine(encryptedSoftwareHardwareID);
                        fileWriter.WriteLine(Util.getTimeStampString());
                        fileWriter.Close();
                    }

                    // This is the same '-' joined form as LicenseFile.LicenseInfo. None of the
                    // three parts may contain '-', because readers split on it and require exactly
                    // three parts.
                    licenseInfo = serialKey + "-" + registeredKey + "-" + encryptedSoftwareHardwareID;

                    return true;
                }
            }

            // Reached when no machine ID could be built or the server key does not match.
            licenseInfo = null;
            return false;
        }


        /// <summary>
        /// The method generates the current subkey for the registry based storage of activation date and license valid checksum.
        /// </summary>
        /// <param name="licenseKey">License key to generate license subkey file for.</param>
        /// <returns>The key for which files will be stored in the registry.</returns>
        private string getSubKey(string licenseKey)
        {
            // The path depends on TrialForm.ISTRIAL, the license key, softwareID and the machine
            // ID. Changing any of them points at a different registry key, where no activation
            // date is found, and the next read starts a fresh activation.
            Encryptor encryptor = new Encryptor();

            // apply general encryption and hide the key in the registry as best as possible...
            string subKey = (TrialForm.ISTRIAL) ? "" : "S";
            subKey += encryptor.encrypt(licenseKey, encryptor.encrypt(softwareID, getMachineID(softwareID, false)));

            // Callers open this path under Registry.CurrentUser.
            return @"SOFTWARE\Classes\" + subKey + @"\";
        }


        /// <summary>
        /// The method setActivationDate registers the activation date and checks whether it matches the license key
        /// when encrypted with the currently visible software ID.
        /// </summary>
        /// <param name="licenseKey">License key to set activation for.</param>
        /// <param name="timeStamp">Timestamp to be used for activation date key.</param>
        private void setActivationDate(string licenseKey, string timeStamp = null)
        {
            // check local registry...
            string checksum = null;
            // The entries are rewritten only when the subkey or checksum is missing, or when an
            // explicit timestamp is given; otherwise an existing record is left untouched.
            // Registry and parse errors are swallowed, so the caller gets no signal.
            try
            {
                // if there is no registry branch under NX.4032-miSTU1Bdjpz1395218112731175495313..
                // or there is no checksum or a time stamp is provided..
                if (!hasRegistrySubKey(licenseKey) ||
                    ((checksum = getRegistryEntry(CHECKSUMKEY, licenseKey)) == null) ||
                    (timeStamp != null))
                {
                    Encryptor encryptor = new Encryptor();

                    // if a timestamp is missing, generate one...
                    timeStamp = (timeStamp == null) ? Util.getTimeStampString() : timeStamp;

                    // create a client side double encryption to make record authentic: first license key, then reg key...
                    checksum = encryptor.encrypt(timeStamp, encryptor.encrypt(licenseKey, softwareID));

                    // setup registry entries..
                    setRegistryEntry(REGISTEREDKEY, timeStamp, licenseKey);
                    // The checksum combines timestamp, license key and softwareID. IsValidLicense,
                    // InvalidateLicense and getActivationDate rebuild it with the same formula, so
                    // all four places must stay identical.
                    setRegistryEntry(CHECKSUMKEY, checksum, licenseKey);

                    // The server expiration is the activation date plus TOTAL_DAYS_OF_TRIAL. For
                    // example, a 30-day trial reports day D+30. It is sent without waiting, and a
                    // failed send is not retried.
                    DateTime date = Util.parseDateTimeStampString(timeStamp);
                    date = date.AddDays(TOTAL_DAYS_OF_TRIAL);
                    string expirationDate = date.ToString("yyyy-MM-dd");
                    setExpirationDate(licenseKey, softwareID, expirationDate);
                }
            }
            catch
            { //do nothing
            }

        }


        /// <summary>
        /// The method IsValidLicense checks whether the given license key is valid on the client machine by cross matching softwareiD, timestamp
        /// with the given license key in the registry.
        /// </summary>
        /// <param name="licenseKey"></param>
        /// <returns></returns>
        public bool IsValidLicense(string licenseKey)
        {
            // combine registry...
            string regTimestamp = getRegistryEntry(REGISTEREDKEY, licenseKey);
            // Both reads rebuild the subkey path, which includes the machine ID.
            string regChecksum = getRegistryEntry(CHECKSUMKEY, licenseKey);

            // if registry of entries are existing..
            if (regTimestamp != null && regChecksum != null)
            {
                Encryptor encryptor = new Encryptor();
                string checksum = encryptor.encrypt(regTimestamp, encryptor.encrypt(licenseKey, softwareID));

                // A mismatch, for example after InvalidateLicense, returns false.
                return checksum.Equals(regChecksum);
            }
            // otherwise create entries anyway and return true by default.
            else
            {
                // With no record yet, the current time becomes the activation date and the key
                // counts as valid.
                setActivationDate(licenseKey);
                return true;
            }
        }


        /// <summary>
        /// The int method getDaysLeft determine by timestamp difference between the activation
        /// date and the current date the number of days left for the license to work.
        /// </summary>
        /// <returns>Number of days left until license time constraint is exceeded.</returns>
        public int getDaysLeft()
        {
            // With 30 trial days and an activation 10.25 days ago, 19.75 rounds up to 20. Any
            // part-day left counts as a full day, so 0 means the period is fully used. A MinValue
            // activation date gives roughly minus seven hundred thousand days, which is still
            // within int range. With no license key the date is now, so the result is
            // TOTAL_DAYS_OF_TRIAL.
            DateTime activationDate = getActivationDate();
            double daysDiff = TOTAL_DAYS_OF_TRIAL - DateTime.Now.Subtract(activationDate).TotalDays;
            return (int)Math.Ceiling(daysDiff);
        }


        /// <summary>
        /// The method InvalidateLicense() checks whether the license was written in the registry correctly then it overwrites the activation date
        /// with the minimum date which effectively causes the expiration of the product.
        /// </summary>
        public void InvalidateLicense()
        {
            // Does nothing when no valid license file is found.
            string licenseKey = getLicenseKey();

            if (licenseKey != null)
            {
                try
                {
                    // Only CHECKSUMKEY is rewritten, and REGISTEREDKEY keeps the real timestamp.
                    // The checksum that getActivationDate rebuilds then no longer matches, so it
                    // returns DateTime.MinValue, while getOriginalActivationDate still reports the
                    // real date.
                    string minTimeStamp = Util.getTimeStampString(DateTime.MinValue);
                    Encryptor encryptor = new Encryptor();

                    string checksum = encryptor.encrypt(minTimeStamp, encryptor.encrypt(licenseKey, softwareID));

                    // set minimum value for activation date...
                    setRegistryEntry(CHECKSUMKEY, checksum, licenseKey);
                }
                catch
                { // do nothing
                }
            }
        }


        /// <summary>
        /// The method ShowTrialMessage returns a dialog result for whether application is still valid for example.
        /// </summary>
        /// <param name="softwareName">Name of the software.</param>
        /// <returns></returns>
        public DialogResult ShowTrialMessage(string softwareName)
        {
            // With expiration checks off the dialog is never shown and OK is returned.
            // ShowTrialForm reads License.Instance, which refers to the last constructed License.
            if (CHECK_LICENSE_EXPIRATION && TrialForm.ShowTrialForm())
            {
                TrialForm trialForm = new TrialForm(softwareName);
                return trialForm.ShowDialog();
            }

            return DialogResult.OK;
        }


        /// <summary>
        /// The DateTime method getOriginalActivationDate  returns the date which is at latest key of expiration with value +N.
        /// </summary>
        /// <returns>Activation date of software license.</returns>
        internal DateTime getOriginalActivationDate()
        {
            // The raw timestamp is read without checking the checksum, so the value stays correct
            // after InvalidateLicense.
            string timeStamp = getRegistryEntry(REGISTEREDKEY, getLicenseKey());

            if (timeStamp != null)
                return Util.parseDateTimeStampString(timeStamp);

            return DateTime.Now;
        }


        /// <summary>
        /// The DateTime method getActivationDate returns the date which is stored in the activation timestamp with value N=0 - minimum => Expired.
        /// </summary>
        /// <returns>Activation date of software license.</returns>
        public DateTime getActivationDate()
        {
            return getActivationDate(getLicenseKey());
        }


        /// <summary>
        /// The DateTime method getActivationDate returns the date which is stored in the activation timestamp with value N=0 - minimum => Expired.
        /// </summary>
        /// <param name="licenseKey">The licence key for which to query the activation date.</param>
        /// <returns>Activation date of software license.</returns>
        private DateTime getActivationDate(string licenseKey)
        {
            // The current time is the default, so a missing key or any exception counts as zero
            // elapsed days.
            DateTime dateTime = DateTime.Now;

            if (licenseKey != null)
            {
                try
                {
                    // if the information can be read from the registry as check sum and time stamp exists...
                    string checksum = getRegistryEntry(CHECKSUMKEY, licenseKey);
                    string timeStamp = getRegistryEntry(REGISTEREDKEY, licenseKey);

                    if (checksum != null && timeStamp != null)
                    {
                        Encryptor encryptor = new Encryptor();
                        dateTime = Util.parseDateTimeStampString(timeStamp);

                        // ..if checksum and timestamp dont match, it means the installation has expired.
                        if (!encryptor.encrypt(timeStamp, encryptor.encrypt(licenseKey, softwareID)).Equals(checksum))
                        {
                            // MinValue makes getDaysLeft strongly negative, which means expired.
                            dateTime = DateTime.MinValue;
                        }

                    }
                    // if checksum is null but the timestamp exists, then something went wrong, new license will be generated!
                    else if (timeStamp != null)
                    {
                        // The timestamp exists without a checksum. The checksum is rebuilt from
                        // the existing timestamp, which keeps the original start date.
                        setActivationDate(licenseKey, timeStamp);
                    }
                    // otherwise we need to start setting the time from the client side...
                    else
                    {
                        // No record exists, so the period starts now.
                        setActivationDate(licenseKey, null);
                    }

                }
                catch
                { // do nothing
                }
            }

            return dateTime;
        }


        /// <summary>
        /// The method getRegistryEntry gets the value for the given registry key and licenseKey. Can be accessed since .NET 4.0.
        /// </summary>
        /// <param name="key">The registry key name to access..</param>
        /// <param name="licenseKey">The license key designating the subpath into software per product.</param>
        /// <returns>Registry entry.</returns>
        private string getRegistryEntry(string key, string licenseKey)
        {
            string result = null;

            // The key is opened read-only. A missing subkey or value gives null rather than an
            // exception.
            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(getSubKey(licenseKey), false))
            {
                if (regKey != null && regKey.GetValue(key) != null)
                    result = regKey.GetValue(key).ToString();
            }

            return result;
        }


        /// <summary>
        /// The method hasRegistrySubKey checks whether the registry entry for licenseKey is existing..
        /// </summary>
        /// <param name="licenseKey">The license key designating the subpath into software per product.</param>
        /// <returns>True when registry entry exists for licensekey-specific subfolder.</returns>
        private bool hasRegistrySubKey(string licenseKey)
        {
            bool result = false;

            using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(getSubKey(licenseKey), false))
            {
                result = (regKey != null);
            }

            return result;
        }


        /// <summary>
        /// The method setRegistryEntry writes new entry to registry.
        /// </summary>
        /// <param name="key">The registry key name to access..</param>
        /// <param name="value">The registry value to write at key.</param>
        /// <param name="licenseKey">The license key designating the subpath into software per product.</param>
        private void setRegistryEntry(string key, string value, string licenseKey)
        {
            // CreateSubKey opens the key if it exists, otherwise creates the whole path, and
            // returns it writable.
            using (RegistryKey regKey = Registry.CurrentUser.CreateSubKey(getSubKey(licenseKey), true))
            {
                if (regKey != null)
                    regKey.SetValue(key, value);
            }
        }


        /// <summary>
        /// The string method getLicenseKey returns the license key which was authenticated by reg file, software product ID, and machine ID.
        /// </summary>
        /// <returns>License key of successfully checked license.</returns>
        public string getLicenseKey()
        {
            string licenseInfo = null;
            // Every call reads and decrypts the license file and may scan removable drives. It
            // also re-stamps the registry from the file's activation date.
            LicenseResult result = checkLicenseFile(softwareID, LICENSEFILE, out licenseInfo);

            if (result == LicenseResult.VALID)
            {
                string[] elements = licenseInfo.Split(new char[] { '-' });

                // Only the serial key, the first of the three parts, is returned.
                if (elements.Length == 3)
                    return elements[0];
            }

            return null;
        }


        /// <summary>
        /// The method precheckKey is a precheck of registration key against wrong symbols.
        /// </summary>
        /// <param name="key">Registration key to pre-check against wrong symbols.</param>
        /// <returns>True if key has no bad symbols.</returns>
        public static bool precheckKey(string key)
        {
            // Only ASCII letters and digits pass. An empty key returns true and a null key throws.
            // Rejecting '-' keeps the '-' joined license info splittable into three parts.
            bool result = true;

            for (int i = 0; i < key.Length; i++)
            {
                result = result && ((key[i] >= 'A' && key[i] <= 'Z') || (key[i] >= 'a' && key[i] <= 'z') || (key[i] >= '0' && key[i] <= '9'));
            }

            return result;
        }


        /// <summary>
        /// The method getMachineID returns an aggregation of CPU ID, volume serial number and motherboard serial number,
        /// or the drive ID of a matching USB license key.
        /// </summary>
        /// <param name="softwareID">The software id which is to be mixed into aggregation to be matched client side.</param>
        /// <param name="tryUSBKey">Flag whether USB key can be used for activation.</param>
        /// <returns>Machine ID.</returns>
        private static String getMachineID(string softwareID, bool tryUSBKey)
        {
            String machineID;
            String licensePath;

            // When requested and found, a USB license key replaces the hardware ID entirely with
            // that drive's ID.
            if (tryUSBKey && tryGetUSBKeyID(softwareID, out machineID, out licensePath))
                return machineID;

            getSystemID1();
            getSystemID2();
            getSystemID3();
            getSystemID4();

            // The order is CPU, then C: volume serial, then board serial, and empty parts are
            // skipped. Reordering or adding a part changes the ID, and every license issued for
            // this machine stops matching. If all three parts are empty the result is empty, and
            // register then refuses to proceed.
            String aggregationKey = "";
            if (!String.IsNullOrEmpty(SYSID1))
                aggregationKey = SYSID1;
            if (!String.IsNullOrEmpty(SYSID2))
                aggregationKey += SYSID2;
            if (!String.IsNullOrEmpty(SYSID4))
                aggregationKey += SYSID4;

            return aggregationKey;
        }


        /// <summary>
        /// The method tryGetUSBKeyID checks for valid license file on a USB key and returns the unique drive ID that it was matched on.
        /// </summary>
        /// <param name="softrwareID">Software/Product ID.</param>
        /// <param name="sysID">The device ID to be out parameterized.</param>
        /// <param name="licensePath">The file path name with the *.bgl file.</param>
        /// <returns>Flag whether USB key activation was possible.</returns>
        private static bool tryGetUSBKeyID(string softrwareID, out string sysID, out string licensePath)
        {
            sysID = null;
            licensePath = null;

            try
            {
                // if USB license keys are supported..
                if (ALLOW_USB_LICENSE_KEYS)
                {
                    // Drives are scanned in GetDrives order and the first matching .bgl file wins.
                    // An error on one drive, for example a drive that is not ready, skips only
                    // that drive.
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        try
                        {
                            // if an existing removable USB drive is found..
                            if (drive.DriveType == DriveType.Removable)
                            {
                                // check the root directory for a BGL license file.
                                foreach (string file in Directory.GetFiles(drive.RootDirectory.FullName, "*.bgl"))
                                {
                                    string licFile = file;
                                    string driveID = Util.getDriveID(drive.Name[0]);

                                    // A file matches only when it was issued for this softwareID
                                    // and this drive's ID, so the same file on another drive does
                                    // not match.
                                    if (doesLicenseFileFitToProduct(file, softrwareID, driveID))
                                    {
                                        licensePath = licFile;
                                        sysID = driveID;
                                        return true;
                                    }
                                }
                            }
                        }
                        catch
                        {
                            // do nothing
                        }
                    }
                }
            }
            catch
            {
                // do nothing
            }

            return false;
        }


        /// <summary>
        /// The method checkLicenseFile reads out an existing cryptostream encrypted license file. It first reads out the pre-supplied license file
        /// LICENSEFILE location which was set in the License constructor. Then it looks for a USB key in any valid removable drive with a valid BGL license
        /// file.
        /// </summary>
        /// <param name="softwareID">Software or product ID.</param>
        /// <param name="file">License file name.</param>
        /// <param name="licenseInfo">The license info out parameter.</param>
        /// <returns>The outcome of license file checking.</returns>
        private LicenseResult checkLicenseFile(string softwareID, string file, out String licenseInfo)
        {
            LicenseResult result = LicenseResult.WRONG;
            string activationDateStr = null;

            licenseInfo = null;
            String newID = null, newFile = null;

            // The first pass checks the configured path against the hardware ID. The second pass
            // switches to a USB .bgl file if one is found and validates it against the drive ID.
            // If no USB file is found, the second pass rechecks the configured file, and
            // getMachineID falls back to the hardware ID. Only VALID stops the loop early; any
            // other result from the first pass is overwritten by the second.
            foreach (bool tryUSBKeys in new bool[] { false, true })
            {
                // try reading USB keys...
                if (tryUSBKeys && tryGetUSBKeyID(softwareID, out newID, out newFile))
                {
                    file = newFile;
                }

                // try reading pre-defined license file..
                if (File.Exists(file))
                {
                    try
                    {
                        LicenseFile licenseFile = new LicenseFile(file);

                        // A file that cannot be opened or decrypted is reported as MISSING_FILE,
                        // not WRONG.
                        if (!licenseFile.Valid)
                            throw new Exception("");

                        activationDateStr = licenseFile.ActivationDate;

                        // This runs before the key is validated below. Each read rewrites the
                        // registry record from the file's timestamp and resends the server
                        // expiration, so the file decides the start date.
                        if (!String.IsNullOrEmpty(activationDateStr))
                            setActivationDate(licenseFile.License, activationDateStr);

                        licenseInfo = licenseFile.LicenseInfo;

                        result = checkLicense(licenseInfo, softwareID, tryUSBKeys);
                    }
                    // exception means license file seems to exist but corrupt
                    catch
                    {
                        // force break
                        result = LicenseResult.MISSING_FILE;
                    }
                }
                else
                    result = LicenseResult.MISSING_FILE;

                // if license is valid then eventually break from loop...
                if (result == LicenseResult.VALID)
                    break;
            }

            return result;
        }

        
        /// <summary>
        /// The method doesLicenseFileFitToProduct checks whether a license file is correct for current product and machine.
        /// </summary>
        /// <param name="licenseFile">The license file to be checked.</param>
        /// <param name="softwareID">The product to be checked against.</param>
        /// <param name="machineID">The machine to be checked against.</param>
        /// <returns>True if license file is correct for current product and machine.</returns>
        private static bool doesLicenseFileFitToProduct(string licenseFile, string softwareID, string machineID)
        {
            LicenseFile licFile = new LicenseFile(licenseFile);

            // check whether license file is valid.
            if (licFile.Valid)
            {
                Encryptor encryptor = new Encryptor();

                // These are the same two tests checkLicense applies, run here on the parsed file
                // fields.
                string encryptedSoftwareHardwareID = encryptor.encrypt(encryptor.encrypt(softwareID), machineID);
                return (encryptor.encrypt(licFile.Key, encryptedSoftwareHardwareID).Equals(licFile.License) && encryptedSoftwareHardwareID.Equals(licFile.ID));
            }

            return false;
        }

        
        /// <summary>
        /// The method checkLicenseFile checks whether a license file is correct for current product and machine and returns basic license info or null.
        /// </summary>
        /// <param name="licenseFile">The license file to be checked.</param>
        /// <param name="licenseInfo">Returns basic license info when license actually exists</param>
        /// <returns>The outcome of license file checking.</returns>
        public LicenseResult checkLicenseFile(string licenseFile, out string licenseInfo)
        {
            return checkLicenseFile(softwareID, licenseFile, out licenseInfo);
        }

        /// <summary>
        /// The method checkLicense checks a license key for a given single line license description..
        /// </summary>
        /// <param name="licenseInfo">License info of product.</param>
        /// <param name="softwareID">Product id.</param>
        /// <param name="tryUSBKey">Flag whether USB key check is to be performed.</param>
        /// <returns></returns>
        private static LicenseResult checkLicense(string licenseInfo, string softwareID, bool tryUSBKey)
        {
            LicenseResult result = LicenseResult.WRONG;

            // parse for license key information...
            // 99g5d6b2jbr2i7791481313520320.NX.4032miSTU1Bdjpz1395218112731175495313.NX.9886
            string[] elements = licenseInfo.Split(new char[] { '-' });
            // The machine ID is computed before the part count is checked, and computing it may
            // scan removable drives. Anything other than exactly three parts is WRONG.
            string machineID = getMachineID(softwareID, tryUSBKey);

            // extract the key..
            if (elements.Length == 3)
            {
                // Both tests must hold: re-encrypting the serial key reproduces the registered
                // key, and the stored ID equals the one built for this machine. Copied to another
                // machine, a file fails the second test.
                Encryptor encryptor = new Encryptor();

                // now encrypt the software id with machine id...
                string encryptedSoftwareHardwareID = encryptor.encrypt(encryptor.encrypt(softwareID), machineID);

                // finally compare the result to the license file...
                result = (encryptor.encrypt(elements[0], encryptedSoftwareHardwareID).Equals(elements[1]) && encryptedSoftwareHardwareID.Equals(elements[2])) ? LicenseResult.VALID : LicenseResult.WRONG;
            }

            return result;
        }


        /// <summary>
        /// If request is to get machine id by CPU serial number.
        /// </summary>
        private static void getSystemID1()
        {
            // After the first call the value is cached in the static field, including the empty
            // string on failure. A WMI failure is therefore not retried for the life of the
            // process.
            if (SYSID1 == null)
            {
                try
                {
                    ManagementClass mc = new ManagementClass("Win32_Processor");
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        if ((mo != null) && (mo["ProcessorId"] != null))
                        {
                            SYSID1 = mo["ProcessorId"].ToString(); //Get CPU serial number..
                            // The first non-empty processor ID wins. If none is found, SYSID1
                            // stays null and the query runs again on the next call.
                            if (SYSID1 != string.Empty)
                                break;
                        }
                    }
                }
                catch
                {
                    SYSID1 = "";
                }
            }
        }


        /// <summary>
        /// If request is to get machine id by the volume serial number of drive C.
        /// </summary>
        private static void getSystemID2()
        {
            if (SYSID2 == null)
            {
                try
                {
                    // Only drive C: is queried. If the query throws, the ID becomes the empty
                    // string.
                    ManagementObject wmi = new ManagementObject("win32_logicaldisk.deviceid=\"C:\"");
                    wmi.Get();
                    SYSID2 = (wmi["VolumeSerialNumber"]).ToString(); //Get file system serial number
                }
                catch
                {
                    SYSID2 = "";
                }
            }
        }


        /// <summary>
        /// If request is to get machine id by Network Adapter address Mac/MacAddress.
        /// </summary>
        private static void getSystemID3()
        {
            if (SYSID3 == null)
            {
                try
                {
                    ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                    foreach (ManagementObject mo in mc.GetInstances())
                    {
                        if ((mo != null) && (mo["MacAddress"] != null))
                        {
                            // Colons are stripped. The first adapter with a non-empty address
                            // wins, in WMI order.
                            SYSID3 = mo["MacAddress"].ToString().Replace(":", ""); //Get Mac Address.
                            if (SYSID3 != string.Empty)
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    SYSID3 = "";
                }
            }
        }


        /// <summary>
        /// If request is to get machine id by motherboard serial number.
        /// </summary>
        private static void getSystemID4()
        {
            if (SYSID4 == null)
            {
                try
                {
                    ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT SerialNumber FROM Win32_BaseBoard");

                    // Each board instance overwrites the previous one, so the last one returned
                    // wins. A null SerialNumber throws, and the whole ID becomes empty.
                    foreach (ManagementObject mObject in searcher.Get())
                        SYSID4 = mObject["SerialNumber"].ToString();
                }
                catch (Exception)
                {
                    SYSID4 = "";
                }
            }
        }


        /// <summary>
        /// The Method createRegistrationFile creats a temporary license file for the automatic online registration process.
        /// </summary>
        /// <param name="key">Access key for server.</param>
        /// <param name="softwareID">Software ID.</param>
        /// <param name="dest">Destination where license file is written.</param>
        public static void createRegistrationFile(string key, string softwareID, string dest)
        {
            Encryptor encryptor = new Encryptor();
            getSystemID1();
            String machineID = getMachineID(softwareID, false);
            // This is the same ID formula as in register and checkLicense, so the file matches
            // only this machine.
            string encryptedSoftwareHardwareID = encryptor.encrypt(encryptor.encrypt(softwareID), machineID); //PC specific encryption!!!

            // dump the license on disk/
            CryptoWriter fileWriter = new CryptoWriter(getKey(License.SEED1), getVector(License.SEED2), dest);
            // The lines are key, softwareID and encrypted ID. Read back through LicenseFile,
            // softwareID lands in the License field.
            fileWriter.WriteLine(key);
            fileWriter.WriteLine(softwareID);
            fileWriter.WriteLine(encryptedSoftwareHardwareID);
            fileWriter.Flush();
            fileWriter.Close();

            CryptoReader reader = new CryptoReader(getKey(License.SEED1), getVector(License.SEED2), dest);
            reader.Close();
        }


        /// <summary>
        /// The array method creates a crypto key for a given seed.
        /// </summary>
        /// <param name="seed">Seed value of random number generator.</param>
        /// <returns>Byte array representation of key.</returns>
        private static byte[] getKey(int seed)
        {
            // Random with a fixed seed returns the same sequence for that seed, so writer and
            // reader derive the same 32 bytes. Next(255) yields values 0 to 254.
            byte[] key = new byte[32];
            Random rand = new Random(seed);
            for (byte i = 1; i <= key.Length; i++)
                key[i - 1] = (byte)rand.Next(255);

            return key;
        }


        /// <summary>
        /// The array method creates an array of vectors for a given seed.
        /// </summary>
        /// <param name="seed">Seed value of random number generator.</param>
        /// <returns>Byte array representation of vector.</returns>
        private static byte[] getVector(int seed)
        {
            // This follows the same rule as getKey, with 16 bytes.
            byte[] iv = new byte[16];
            Random rand = new Random(seed);
            for (byte i = 1; i <= iv.Length; i++)
                iv[i - 1] = (byte)rand.Next(255);

            return iv;
        }


        /// <summary>
        /// The LicenseInfo internal structure encapsulates a license file as dictionary content with the three elements described below.
        /// </summary>
        private class LicenseFile
        {
            /// <summary>
            /// The Key stores the registered key.
            /// </summary>
            public readonly string Key;
            
            /// <summary>
            /// The license stores the license requested key.
            /// </summary>
            public readonly string License;

            /// <summary>
            /// The ID stores the program ID.
            /// </summary>
            public readonly string ID;

            /// <summary>
            /// The ActivationDate stores the timestamp of the location activation.
            /// </summary>
            public readonly string ActivationDate;

            /// <summary>
            /// The Valid flag states whether the license could be correctly parsed from license file.
            /// </summary>
            public readonly bool Valid;


            /// <summary>
            /// The license info constructor reads out the license file into memory.
            /// </summary>
            /// <param name="file"></param>
            public LicenseFile(string file)
            {
                // Any failure while opening or reading marks the file invalid instead of throwing.
                CryptoReader reader = null;

                try
                {
                    reader = new CryptoReader(getKey(LicenseNS.License.SEED1), getVector(LicenseNS.License.SEED2), file);
                    this.Key = reader.ReadLine();
                    this.License = reader.ReadLine();
                    this.ID = reader.ReadLine();
                    this.ActivationDate = reader.ReadLine();
                    this.Valid = true;
                }
                catch
                {
                    this.Valid = false;
                }
                finally
                {
                    if (reader != null)
                        reader.Close();
                }
            }


            /// <summary>
            /// This rebuilds the three-part '-' form that checkLicense splits. ActivationDate is
            /// not part of it.
            /// </summary>
            public string LicenseInfo { get { return this.Key+"-"+this.License+"-"+this.ID; } }
        }
    }
}
