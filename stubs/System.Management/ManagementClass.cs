// Stand-in for Windows' WMI (System.Management), whose Mono build throws NotImplementedException:
// it answers the WMI classes that the License library reads from this machine, the processor id, the volume
// serial number and the board serial number from /etc/machine-id, the MAC addresses from /sys/class/net.
using System.IO;
using System.Linq;

namespace System.Management
{
    public class ManagementClass
    {
        private readonly string className;

        public ManagementClass(string path)
        {
            className = path;
        }

        public ManagementObject[] GetInstances()
        {
            return Instances(className);
        }

        internal static ManagementObject[] Instances(string className)
        {
            if (className.Equals("win32_networkadapterconfiguration", StringComparison.OrdinalIgnoreCase))
                return Directory.GetDirectories("/sys/class/net").Where(dir => Path.GetFileName(dir) != "lo")
                    .Select(dir => new ManagementObject("MacAddress", File.ReadAllText(Path.Combine(dir, "address")).Trim().ToUpperInvariant()))
                    .ToArray();

            string machineID = File.ReadAllText("/etc/machine-id").Trim().ToUpperInvariant();

            switch (className.ToLowerInvariant())
            {
                case "win32_processor":
                    return new[] { new ManagementObject("ProcessorId", machineID.Substring(0, 16)) };
                case "win32_logicaldisk":
                    return new[] { new ManagementObject("VolumeSerialNumber", machineID.Substring(0, 8)) };
                case "win32_baseboard":
                    return new[] { new ManagementObject("SerialNumber", machineID) };
            }

            throw new ArgumentException("Not answered by this stand-in: " + className);
        }
    }
}
