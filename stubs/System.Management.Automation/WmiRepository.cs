// Stand-in for Windows PowerShell (System.Management.Automation), used when running GSI under Mono on
// Linux: the WMI data of the stand-in Windows, kept as plain files a user puts in place.
//   $SystemRoot/System32/wbem/StandIn/<namespace path>/<ClassName>.txt
// e.g. .../StandIn/root/cimv2/Win32_QuickFixEngineering.txt, .../StandIn/root/SecurityCenter2/AntivirusProduct.txt.
// A class file holds PowerShell's list view of its instances: "Name : Value" lines, one block per
// instance, blocks separated by blank lines. Folder and file names match case-insensitively.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management.Automation
{
    internal sealed class WmiRepository
    {
        public const string DefaultNamespace = @"root\cimv2";

        private readonly string _root;

        public WmiRepository(string systemRoot)
        {
            _root = string.IsNullOrEmpty(systemRoot) ? null : Path.Combine(systemRoot, "System32", "wbem", "StandIn");
        }

        /// <summary>
        /// root\cimv2 is built into WMI, so it exists even without a folder.
        /// </summary>
        public bool NamespaceExists(string wmiNamespace)
        {
            if (string.Equals(wmiNamespace, DefaultNamespace, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            var folder = FindEntry(SplitNamespace(wmiNamespace));
            return folder != null && Directory.Exists(folder);
        }

        /// <summary>
        /// A class without a data file has no instances.
        /// </summary>
        public List<object> GetInstances(string wmiNamespace, string className)
        {
            var instances = new List<object>();
            var file = FindEntry(SplitNamespace(wmiNamespace).Concat(new[] { className + ".txt" }));
            if (file == null || !File.Exists(file))
            {
                return instances;
            }

            WmiInstance current = null;
            foreach (var line in File.ReadAllLines(file))
            {
                var colon = line.IndexOf(':');
                if (line.Trim().Length == 0)
                {
                    current = null;
                }
                else if (colon > 0)
                {
                    if (current == null)
                    {
                        current = new WmiInstance();
                        instances.Add(current);
                    }
                    current.Properties.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
                }
            }
            return instances;
        }

        private static string[] SplitNamespace(string wmiNamespace)
        {
            return wmiNamespace.Split(new[] { '\\', '/' }, StringSplitOptions.RemoveEmptyEntries);
        }

        private string FindEntry(IEnumerable<string> names)
        {
            var path = _root;
            foreach (var name in names)
            {
                if (path == null || !Directory.Exists(path))
                {
                    return null;
                }
                path = Directory.EnumerateFileSystemEntries(path)
                    .FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase));
            }
            return path;
        }
    }
}
