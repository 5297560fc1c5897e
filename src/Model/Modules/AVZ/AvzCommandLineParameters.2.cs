using System;
using System.Reflection;
using System.Text;

namespace SyviTec.Model.Modules.AVZ
{
    public class AvzCommandLineParameters
    {
        /// <summary>
        /// Each value is quoted, e.g. Priority=1 gives Priority="1".
        /// </summary>
        private const string ParameterFormat = "{0}=\"{1}\"";

        public enum AvzHiddenMode
        {
            Standard = 0,
            HiddenWithActiveTrayIcon = 1,
            HiddenWithPassiveTrayIcon = 2,
            Hidden = 3
        }

        public enum AvzYN {Y, N}

        private int? _priority;
        public string Script { get; set; }
        public AvzHiddenMode? HiddenMode { get; set; }
        public string Lang { get; set; }
        public AvzYN? NewDsk { get; set; }
        public AvzYN? Unpack_Archives { get; set; }

        public int? Priority
        {
            get { return _priority; }
            set
            {
                if (value == null)
                    _priority = null;
                else
                {
                    // Only -1, 0 and 1 are accepted; null clears the value.
                    if (value >= -1 && value <= 1)
                        _priority = value;
                    else
                    {
                        throw new Exception("Priority value may be -1,0 and 1 only or null.");
                    }
                }
            }
        }

        public int? SleepScanTime { get; set; }
        public AvzYN? ScanAVZFolders { get; set; }
        public AvzYN? NQ { get; set; }
        public AvzYN? QrOnlyEXE { get; set; }
        public AvzYN? WebServerMode { get; set; }
        public AvzYN? AG { get; set; }
        public AvzYN? AM { get; set; }
        public AvzYN? MiniLog { get; set; }
        public AvzYN? ExtUpdates { get; set; }
        public string SpoolLog { get; set; }
        public string QuarantineBaseFolder { get; set; }
        public string TempFolder { get; set; }
        public AvzYN? AutoFixSysProblems { get; set; }

        public string GetArgumentsLine()
        {
            StringBuilder sb = new StringBuilder(String.Empty);
            // Reflection order decides the order of arguments; every public property is included,
            // GetArgumentsLine itself is not a property.
            var properties = GetType().GetProperties();
            foreach (PropertyInfo property in properties)
            {
                if (property.GetValue(this, null) == null)
                {
                    continue;
                }

                // Y/N options are written by their enum name, e.g. NQ="Y".
                if (property.PropertyType == typeof(AvzYN?))
                {
                    sb.AppendFormat(ParameterFormat, property.Name, property.GetValue(this, null));
                }

                if (property.PropertyType == typeof(AvzHiddenMode?))
                {
                    // Hidden mode is written as its number, e.g. Hidden gives HiddenMode="3".
                    sb.AppendFormat(ParameterFormat, property.Name, Convert.ToInt32(property.GetValue(this, null)));
                }

                if (property.PropertyType == typeof(int?))
                {
                    sb.AppendFormat(ParameterFormat, property.Name, Convert.ToInt32(property.GetValue(this, null)));
                }

                if (property.PropertyType == typeof(String))
                {
                    // An empty string is skipped, but the trailing space is still appended below.
                    if (!String.IsNullOrEmpty((String) property.GetValue(this, null)))
                    {
                        sb.AppendFormat(ParameterFormat, property.Name, property.GetValue(this, null));
                    }
                }
                // Every non-null property, including empty strings, adds a separator, so the line
                // ends with a space.
                sb.Append(" ");
            }
            return sb.ToString();
        }
    }
}
