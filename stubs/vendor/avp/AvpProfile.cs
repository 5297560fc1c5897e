// Part of the stand-in for the vendor's avp.com, used when running GSI under Mono on Linux: one
// [profile] section of avp_settings.ini.
using System.Collections.Generic;

namespace SyviTec.Stubs.Vendor
{
    public class AvpProfile
    {
        public AvpProfile(string name)
        {
            Name = name;
            State = string.Empty;
            Settings = new List<KeyValuePair<string, string>>();
            Statistics = new List<KeyValuePair<string, string>>();
            ReportLines = new List<string>();
        }

        public string Name { get; }

        /// <summary>
        /// Shown after the name in the profile lists (state=).
        /// </summary>
        public string State { get; set; }

        public List<KeyValuePair<string, string>> Settings { get; }

        /// <summary>
        /// The stat.&lt;name&gt;= lines, without the prefix.
        /// </summary>
        public List<KeyValuePair<string, string>> Statistics { get; }

        /// <summary>
        /// The report= lines, in order.
        /// </summary>
        public List<string> ReportLines { get; }
    }
}
