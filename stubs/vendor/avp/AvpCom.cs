// Stand-in for the vendor's avp.com command line, used when running GSI under Mono on Linux: the
// product's profiles, settings, statistics and task reports are read from avp_settings.ini beside
// it. Commands: EXPORT [<profile>] [<file>], STATISTICS [<profile>], REPORT <profile> /RA:<file>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace SyviTec.Stubs.Vendor
{
    public static class AvpCom
    {
        private const string SettingsFileName = "avp_settings.ini";
        private const string StatisticsPrefix = "stat.";

        /// <summary>
        /// The folder of this program. Mono cuts BaseDirectory at the last '/', which is wrong when
        /// the caller starts the program by a path with backslashes (Program Files\...\x.exe).
        /// </summary>
        private static readonly string OwnFolder = Path.GetDirectoryName(typeof(AvpCom).Assembly.Location.Replace('\\', '/'));

        private static readonly Dictionary<string, string> _product = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<AvpProfile> _profiles = new List<AvpProfile>();

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            try
            {
                LoadSettings(Path.Combine(OwnFolder, SettingsFileName));
                Console.WriteLine(ProductValue("product") + " " + ProductValue("version"));

                var command = args.Length == 0 ? string.Empty : args[0].ToUpperInvariant();
                switch (command)
                {
                    case "EXPORT":
                        return Export(args);
                    case "STATISTICS":
                        return Statistics(args);
                    case "REPORT":
                        return Report(args);
                    default:
                        Console.WriteLine("Commands:");
                        Console.WriteLine("  EXPORT [<profile>] <filename>     export settings");
                        Console.WriteLine("  STATISTICS <profile>              show task statistics");
                        Console.WriteLine("  REPORT <profile> /RA:<filename>   append a task report to the file");
                        return command.Length == 0 ? 0 : Fail("unknown command \"" + args[0] + "\".");
                }
            }
            catch (Exception ex)
            {
                return Fail(ex.Message);
            }
        }

        private static int Fail(string message)
        {
            Console.Error.WriteLine("avp.com: " + message);
            return 1;
        }

        /// <summary>
        /// Lines before the first [section] are product values (product=, version=); each section is
        /// a profile with state=, stat.&lt;name&gt;=, report= lines and its other lines as settings.
        /// Lines starting with ; or # are comments.
        /// </summary>
        private static void LoadSettings(string path)
        {
            AvpProfile profile = null;
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    profile = new AvpProfile(line.Substring(1, line.Length - 2).Trim());
                    _profiles.Add(profile);
                    continue;
                }
                var equalsIndex = line.IndexOf('=');
                var key = equalsIndex < 0 ? line : line.Substring(0, equalsIndex).Trim();
                var value = equalsIndex < 0 ? string.Empty : line.Substring(equalsIndex + 1).Trim();
                if (profile == null)
                {
                    _product[key] = value;
                }
                else if (key.Equals("state", StringComparison.OrdinalIgnoreCase))
                {
                    profile.State = value;
                }
                else if (key.Equals("report", StringComparison.OrdinalIgnoreCase))
                {
                    profile.ReportLines.Add(value);
                }
                else if (key.StartsWith(StatisticsPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    profile.Statistics.Add(new KeyValuePair<string, string>(key.Substring(StatisticsPrefix.Length), value));
                }
                else
                {
                    profile.Settings.Add(new KeyValuePair<string, string>(key, value));
                }
            }
        }

        private static string ProductValue(string key)
        {
            string value;
            return _product.TryGetValue(key, out value) ? value : string.Empty;
        }

        private static AvpProfile FindProfile(string name)
        {
            var profile = _profiles.FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (profile == null)
            {
                throw new ArgumentException("unknown profile \"" + name + "\".");
            }
            return profile;
        }

        /// <summary>
        /// The profile list ends the output: every line after "Available profiles:" is read as
        /// "name&lt;TAB&gt;state".
        /// </summary>
        private static void PrintUsageAndProfiles(string usage, string note)
        {
            Console.WriteLine("Usage: " + usage);
            Console.WriteLine(note);
            Console.WriteLine();
            Console.WriteLine("Available profiles:");
            foreach (var profile in _profiles)
            {
                Console.WriteLine(profile.State.Length == 0 ? profile.Name : profile.Name + "\t" + profile.State);
            }
        }

        /// <summary>
        /// EXPORT lists the profiles, EXPORT &lt;file&gt; writes every profile's settings,
        /// EXPORT &lt;profile&gt; &lt;file&gt; writes one profile's settings.
        /// </summary>
        private static int Export(string[] args)
        {
            if (args.Length == 1)
            {
                PrintUsageAndProfiles("EXPORT <profile> <filename>",
                    "Exports the settings of the profile to the file; without a profile, the settings of all profiles.");
                return 0;
            }
            var profiles = args.Length == 2 ? _profiles : new List<AvpProfile> { FindProfile(args[1]) };
            var file = args[args.Length - 1];

            var text = new StringBuilder();
            text.AppendLine("; " + ProductValue("product") + " " + ProductValue("version") + " settings");
            foreach (var profile in profiles)
            {
                text.AppendLine();
                text.AppendLine("[" + profile.Name + "]");
                foreach (var setting in profile.Settings)
                {
                    text.AppendLine(setting.Key + "=" + setting.Value);
                }
            }
            File.WriteAllText(file, text.ToString());
            Console.WriteLine("Settings exported to \"" + file + "\".");
            return 0;
        }

        /// <summary>
        /// STATISTICS lists the profiles, STATISTICS &lt;profile&gt; prints that profile's statistics.
        /// </summary>
        private static int Statistics(string[] args)
        {
            if (args.Length == 1)
            {
                PrintUsageAndProfiles("STATISTICS <profile>", "Shows the statistics of the task.");
                return 0;
            }
            var profile = FindProfile(args[1]);
            Console.WriteLine("Statistics for task \"" + profile.Name + "\":");
            Console.WriteLine("State: " + profile.State);
            foreach (var statistic in profile.Statistics)
            {
                Console.WriteLine(statistic.Key + ": " + statistic.Value);
            }
            return 0;
        }

        /// <summary>
        /// REPORT &lt;profile&gt; /RA:&lt;file&gt; appends the profile's report lines to the file.
        /// </summary>
        private static int Report(string[] args)
        {
            var fileArgument = args.Skip(2).FirstOrDefault(a => a.StartsWith("/RA:", StringComparison.OrdinalIgnoreCase));
            if (args.Length < 3 || fileArgument == null)
            {
                return Fail("usage: REPORT <profile> /RA:<filename>");
            }
            var profile = FindProfile(args[1]);
            var file = fileArgument.Substring("/RA:".Length).Trim('"');

            var text = new StringBuilder();
            text.AppendLine("Report of task \"" + profile.Name + "\" (" + profile.State + ")");
            foreach (var line in profile.ReportLines)
            {
                text.AppendLine(line);
            }
            File.AppendAllText(file, text.ToString());
            Console.WriteLine("Report saved to \"" + file + "\".");
            return 0;
        }
    }
}
