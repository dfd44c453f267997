// Stand-in for Windows' WMI (System.Management): an instance of a WMI class, see ManagementClass.
using System.Collections.Generic;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly string path;

        private IDictionary<string, object> properties = new Dictionary<string, object>();

        /// <param name="path">Object path such as win32_logicaldisk.deviceid="C:"; this stand-in knows one instance a class.</param>
        public ManagementObject(string path)
        {
            this.path = path;
        }

        internal ManagementObject(string propertyName, object value)
        {
            properties[propertyName] = value;
        }

        public void Get()
        {
            properties = ManagementClass.Instances(path.Split('.')[0])[0].properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                properties.TryGetValue(propertyName, out value);
                return value;
            }
        }
    }
}
