// Stand-in for WMI's System.Management, for machines without Windows, where Mono's assembly
// throws NotImplementedException. It holds only what ValneNia.GetAvailableDevices calls, and
// answers "select * from Win32_PnPEntity where Manufacturer = "…"" from the adapters that the
// device stand-in (stubs/device) also serves: the hex subtypes in ZENTAZO_DEVICES.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Runs a WMI query over the stand-in's plug-and-play entities.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private readonly string m_query;

        public ManagementObjectSearcher(string queryString)
        {
            m_query = queryString;
        }

        /// <summary>
        /// One Win32_PnPEntity per adapter, made by SLS, kept where the query's Manufacturer matches.
        /// </summary>
        public IEnumerable<ManagementObject> Get()
        {
            Match match = Regex.Match(m_query, "^\\s*select\\s+\\*\\s+from\\s+Win32_PnPEntity\\s+where\\s+Manufacturer\\s*=\\s*\"([^\"]*)\"\\s*$", RegexOptions.IgnoreCase);
            List<ManagementObject> found = new List<ManagementObject>();
            if (!match.Success || !match.Groups[1].Value.Equals("SLS", StringComparison.OrdinalIgnoreCase))
            {
                return found;
            }

            string devices = Environment.GetEnvironmentVariable("ZENTAZO_DEVICES") ?? "";
            foreach (string subtype in devices.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                found.Add(new ManagementObject(new[]
                {
                    new PropertyData("Manufacturer", "SLS"),
                    new PropertyData("Description", string.Format("ZentaZo Synchronous Serial Adapter ({0})", subtype.Trim().ToUpperInvariant())),
                }));
            }
            return found;
        }
    }

    /// <summary>
    /// A WMI object with its properties.
    /// </summary>
    public class ManagementObject
    {
        internal ManagementObject(PropertyData[] properties)
        {
            Properties = properties;
        }

        public PropertyData[] Properties { get; private set; }
    }

    /// <summary>
    /// A named property value of a WMI object.
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }

        public object Value { get; private set; }
    }
}
