// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: one WMI instance read from a data file, its properties in file order.
using System.Collections.Generic;

namespace System.Management.Automation
{
    internal sealed class WmiInstance
    {
        public List<KeyValuePair<string, string>> Properties { get; } = new List<KeyValuePair<string, string>>();

        /// <summary>
        /// The value of the property (names compare case-insensitively, as in WMI), or null when the
        /// instance has no such property.
        /// </summary>
        public string GetValue(string name)
        {
            foreach (var property in Properties)
            {
                if (string.Equals(property.Key, name, StringComparison.OrdinalIgnoreCase))
                {
                    return property.Value;
                }
            }
            return null;
        }
    }
}
