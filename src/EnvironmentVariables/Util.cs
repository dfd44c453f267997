using System;
using System.Configuration;
using System.Globalization;
using System.Management;

namespace EnvironmentVariables
{
    /// <summary>
    /// The class Util holds time stamps, drive IDs and the addresses of the registration services.
    /// </summary>
    public static class Util
    {
        /// <summary>
        /// The format of time stamps, read back the same in every culture.
        /// </summary>
        private static readonly string TIMESTAMPFORMAT = "yyyyMMddHHmmss";

        /// <summary>
        /// The name of the host program's App.config setting with the registration services' addresses, separated by ','.
        /// </summary>
        private static readonly string REGSERVICEIPSSETTING = "RegServiceIPS";


        /// <returns>Time stamp of the current time.</returns>
        public static string getTimeStampString()
        {
            return getTimeStampString(DateTime.Now);
        }


        /// <returns>Time stamp of the given time.</returns>
        public static string getTimeStampString(DateTime dateTime)
        {
            return dateTime.ToString(TIMESTAMPFORMAT, CultureInfo.InvariantCulture);
        }


        /// <returns>The time of a time stamp written by getTimeStampString.</returns>
        public static DateTime parseDateTimeStampString(string timeStamp)
        {
            return DateTime.ParseExact(timeStamp, TIMESTAMPFORMAT, CultureInfo.InvariantCulture);
        }


        /// <returns>The volume serial number of the drive with the given letter.</returns>
        public static string getDriveID(char drive)
        {
            ManagementObject wmi = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");
            wmi.Get();
            return wmi["VolumeSerialNumber"].ToString();
        }


        /// <returns>The registration services' addresses from the host program's App.config, or none.</returns>
        public static string[] getAvailableRegServiceIPS()
        {
            string setting = ConfigurationManager.AppSettings[REGSERVICEIPSSETTING] ?? "";
            return Array.ConvertAll(setting.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries), address => address.Trim());
        }
    }
}
