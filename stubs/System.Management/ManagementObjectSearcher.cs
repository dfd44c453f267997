// Stand-in for Windows' WMI (System.Management): a WQL query of a WMI class, see ManagementClass.
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObject[] Get()
        {
            return ManagementClass.Instances(Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value);
        }
    }
}
