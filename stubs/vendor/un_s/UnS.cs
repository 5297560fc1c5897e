// Stand-in for the vendor's un_s.exe incompatible-software detector, used when running GSI under
// Mono on Linux: compares the software installed here (dpkg packages and the registry's Uninstall
// key) with the product names in un_s_list.txt beside it and writes un_s_report.rtf beside it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace SyviTec.Stubs.Vendor
{
    public static class UnS
    {
        private const string ListFileName = "un_s_list.txt";
        private const string ReportFileName = "un_s_report.rtf";
        private const string DpkgStatusPath = "/var/lib/dpkg/status";
        private const string UninstallKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// The folder of this program. Mono cuts BaseDirectory at the last '/', which is wrong when
        /// the caller starts the program by a path with backslashes (Program Files\...\x.exe).
        /// </summary>
        private static readonly string OwnFolder = Path.GetDirectoryName(typeof(UnS).Assembly.Location.Replace('\\', '/'));

        /// <summary>
        /// GSI passes "silent"; the stand-in never shows a window, so the argument changes nothing.
        /// </summary>
        public static int Main(string[] args)
        {
            try
            {
                var incompatibleNames = File.ReadAllLines(Path.Combine(OwnFolder, ListFileName))
                    .Select(line => line.Trim())
                    .Where(line => line.Length > 0 && !line.StartsWith("#"))
                    .ToList();

                var installed = ReadDpkgPackages().Concat(ReadUninstallEntries()).ToList();
                var found = installed
                    .Where(software => incompatibleNames.Any(name => Matches(software.Name, name)))
                    .ToList();

                File.WriteAllText(Path.Combine(OwnFolder, ReportFileName),
                    BuildReport(found, installed.Count, incompatibleNames.Count), Encoding.ASCII);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("un_s: " + ex.Message);
                return 1;
            }
        }

        /// <summary>
        /// A listed name matches an installed name that equals it, or that starts with it followed
        /// by a character other than a letter or digit ("nimbusav" matches "nimbusav-daemon" and
        /// "NimbusAV 1.0", not "libnimbusav11"). Case is ignored.
        /// </summary>
        private static bool Matches(string installedName, string listedName)
        {
            if (!installedName.StartsWith(listedName, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return installedName.Length == listedName.Length || !char.IsLetterOrDigit(installedName[listedName.Length]);
        }

        /// <summary>
        /// The packages whose status is "install ok installed" in dpkg's status file.
        /// </summary>
        private static IEnumerable<InstalledSoftware> ReadDpkgPackages()
        {
            if (!File.Exists(DpkgStatusPath))
            {
                yield break;
            }
            string package = null;
            string version = null;
            string status = null;
            foreach (var line in File.ReadLines(DpkgStatusPath).Concat(new[] { string.Empty }))
            {
                if (line.Length == 0)
                {
                    if (package != null && status == "install ok installed")
                    {
                        yield return new InstalledSoftware(package, version, "dpkg");
                    }
                    package = version = status = null;
                }
                else if (line.StartsWith("Package:"))
                {
                    package = line.Substring("Package:".Length).Trim();
                }
                else if (line.StartsWith("Version:"))
                {
                    version = line.Substring("Version:".Length).Trim();
                }
                else if (line.StartsWith("Status:"))
                {
                    status = line.Substring("Status:".Length).Trim();
                }
            }
        }

        /// <summary>
        /// The DisplayName of every subkey of HKLM\...\Uninstall in Mono's registry store.
        /// </summary>
        private static IEnumerable<InstalledSoftware> ReadUninstallEntries()
        {
            var entries = new List<InstalledSoftware>();
            using (var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKeyPath))
            {
                if (uninstall == null)
                {
                    return entries;
                }
                foreach (var subKeyName in uninstall.GetSubKeyNames())
                {
                    using (var product = uninstall.OpenSubKey(subKeyName))
                    {
                        var displayName = product?.GetValue("DisplayName") as string;
                        if (!string.IsNullOrEmpty(displayName))
                        {
                            entries.Add(new InstalledSoftware(displayName, product.GetValue("DisplayVersion") as string, "registry"));
                        }
                    }
                }
            }
            return entries;
        }

        private static string BuildReport(List<InstalledSoftware> found, int installedCount, int listedCount)
        {
            var rtf = new StringBuilder();
            rtf.Append(@"{\rtf1\ansi\ansicpg1252\deff0{\fonttbl{\f0\fswiss Arial;}}\f0\fs20").AppendLine();
            rtf.Append(@"{\b\fs24 Incompatible software report}\par").AppendLine();
            rtf.Append(@"Computer: ").Append(Escape(Environment.MachineName)).Append(@"\par").AppendLine();
            rtf.Append(@"Date: ").Append(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)).Append(@"\par").AppendLine();
            rtf.Append(@"Installed software checked: ").Append(installedCount)
                .Append(@", incompatible products known: ").Append(listedCount).Append(@"\par\par").AppendLine();

            if (found.Count == 0)
            {
                rtf.Append(@"No incompatible software found.\par").AppendLine();
            }
            else
            {
                rtf.Append(@"{\b Incompatible software found:}\par").AppendLine();
                foreach (var software in found)
                {
                    rtf.Append(Escape(software.Name));
                    if (!string.IsNullOrEmpty(software.Version))
                    {
                        rtf.Append(' ').Append(Escape(software.Version));
                    }
                    rtf.Append(" (").Append(software.Source).Append(@")\par").AppendLine();
                }
            }
            rtf.Append('}').AppendLine();
            return rtf.ToString();
        }

        private static string Escape(string text)
        {
            var escaped = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    escaped.Append('\\').Append(c);
                }
                else if (c > 127)
                {
                    escaped.Append(@"\u").Append(((short)c).ToString(CultureInfo.InvariantCulture)).Append('?');
                }
                else
                {
                    escaped.Append(c);
                }
            }
            return escaped.ToString();
        }
    }
}
