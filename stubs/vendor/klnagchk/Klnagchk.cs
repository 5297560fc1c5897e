// Stand-in for the vendor's network agent check utility klnagchk.exe, used when running GSI under
// Mono on Linux: reads the agent's server settings from klnagchk.ini beside it, resolves the server
// name and tries to connect, and prints the result (also to the file of -logfile "file").
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SyviTec.Stubs.Vendor
{
    public static class Klnagchk
    {
        private const string SettingsFileName = "klnagchk.ini";

        /// <summary>
        /// The folder of this program. Mono cuts BaseDirectory at the last '/', which is wrong when
        /// the caller starts the program by a path with backslashes (Program Files\...\x.exe).
        /// </summary>
        private static readonly string OwnFolder = Path.GetDirectoryName(typeof(Klnagchk).Assembly.Location.Replace('\\', '/'));

        public static int Main(string[] args)
        {
            Console.OutputEncoding = new UTF8Encoding(false);
            string logFile = null;
            for (var i = 0; i < args.Length; i++)
            {
                if (args[i].Equals("-logfile", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                {
                    logFile = args[++i].Trim('"');
                }
            }

            try
            {
                var report = Check(Path.Combine(OwnFolder, SettingsFileName));
                Console.Write(report);
                if (logFile != null)
                {
                    File.WriteAllText(logFile, report);
                }
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("klnagchk: " + ex.Message);
                return 1;
            }
        }

        private static Dictionary<string, string> LoadSettings(string path)
        {
            var settings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var rawLine in File.ReadAllLines(path))
            {
                var line = rawLine.Trim();
                var equalsIndex = line.IndexOf('=');
                if (line.StartsWith(";") || line.StartsWith("#") || equalsIndex <= 0)
                {
                    continue;
                }
                settings[line.Substring(0, equalsIndex).Trim()] = line.Substring(equalsIndex + 1).Trim();
            }
            return settings;
        }

        private static string Setting(Dictionary<string, string> settings, string key)
        {
            string value;
            if (!settings.TryGetValue(key, out value) || value.Length == 0)
            {
                throw new InvalidDataException(key + " is not set in " + SettingsFileName + ".");
            }
            return value;
        }

        private static string Check(string settingsPath)
        {
            var settings = LoadSettings(settingsPath);
            var server = Setting(settings, "ServerAddress");
            var useSsl = Setting(settings, "UseSsl").Equals("yes", StringComparison.OrdinalIgnoreCase)
                || Setting(settings, "UseSsl") == "1";
            var port = int.Parse(Setting(settings, useSsl ? "ServerSslPort" : "ServerPort"), CultureInfo.InvariantCulture);
            var timeout = TimeSpan.FromSeconds(int.Parse(Setting(settings, "ConnectTimeoutSeconds"), CultureInfo.InvariantCulture));

            var report = new StringBuilder();
            report.AppendLine("Network Agent connection check (stand-in), "
                + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            report.AppendLine("Computer: " + Environment.MachineName);
            report.AppendLine("Network Agent version: " + Setting(settings, "AgentVersion"));
            report.AppendLine("Settings file: " + settingsPath);
            report.AppendLine("Administration Server address: " + server);
            report.AppendLine("Port: " + Setting(settings, "ServerPort") + ", SSL port: " + Setting(settings, "ServerSslPort")
                + ", use SSL: " + (useSsl ? "yes" : "no"));
            report.AppendLine();

            var reachable = false;
            report.Append("Resolving \"" + server + "\"... ");
            IPAddress[] addresses;
            try
            {
                addresses = Dns.GetHostAddresses(server);
                report.AppendLine(string.Join(", ", (object[])addresses));
            }
            catch (SocketException ex)
            {
                addresses = new IPAddress[0];
                report.AppendLine("failed: " + ex.Message);
            }

            foreach (var address in addresses)
            {
                report.Append("Connecting to " + address + " port " + port + "... ");
                using (var client = new TcpClient(address.AddressFamily))
                {
                    try
                    {
                        var connect = client.BeginConnect(address, port, null, null);
                        if (connect.AsyncWaitHandle.WaitOne(timeout))
                        {
                            // Throws when the connection was refused.
                            client.EndConnect(connect);
                            report.AppendLine("connected");
                            reachable = true;
                            break;
                        }
                        report.AppendLine("no answer within " + timeout.TotalSeconds + " s");
                    }
                    catch (SocketException ex)
                    {
                        report.AppendLine("failed: " + ex.Message);
                    }
                }
            }

            report.AppendLine();
            report.AppendLine(reachable
                ? "Result: the Administration Server is reachable."
                : "Result: the Administration Server is unreachable.");
            return report.ToString();
        }
    }
}
