// Stand-in for the vendor's older GetSystemInfo.exe, used when running GSI under Mono on Linux:
// /pack makes a zip of a folder, /unpack hands a 7z archive to the 7z command (p7zip-full), and
// /path= writes a basic report of this machine into a folder.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace SyviTec.Stubs.Vendor
{
    public static class GetSystemInfo
    {
        public static int Main(string[] args)
        {
            try
            {
                var switches = ParseSwitches(args);
                if (switches.ContainsKey("pack"))
                {
                    return Pack(switches);
                }
                if (switches.ContainsKey("unpack"))
                {
                    return Unpack(switches);
                }
                if (switches.ContainsKey("path"))
                {
                    // /EULA=1, /qn and /l=3 (accept the licence, no window, log level) need no action here.
                    WriteReport(switches["path"]);
                    return 0;
                }
                Console.Error.WriteLine("GetSystemInfo: nothing to do. Use /pack, /unpack or /path=\"folder\".");
                return 1;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("GetSystemInfo: " + ex.Message);
                return 2;
            }
        }

        /// <summary>
        /// "/name=value" or "/name" to a dictionary keyed by the lower-case name; quotes around a
        /// value are removed if the caller's quoting left them in.
        /// </summary>
        private static Dictionary<string, string> ParseSwitches(string[] args)
        {
            var switches = new Dictionary<string, string>();
            foreach (var arg in args)
            {
                var text = arg.TrimStart('/', '-');
                var equalsIndex = text.IndexOf('=');
                var name = equalsIndex < 0 ? text : text.Substring(0, equalsIndex);
                var value = equalsIndex < 0 ? string.Empty : text.Substring(equalsIndex + 1).Trim('"');
                switches[name.ToLowerInvariant()] = value;
            }
            return switches;
        }

        private static string Require(Dictionary<string, string> switches, string name)
        {
            string value;
            if (!switches.TryGetValue(name.ToLowerInvariant(), out value) || value.Length == 0)
            {
                throw new ArgumentException("the /" + name + "= switch is missing.");
            }
            return value;
        }

        private static void RequireFormat(Dictionary<string, string> switches, string format)
        {
            if (!string.Equals(Require(switches, "format"), format, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("only /format=" + format + " is supported here.");
            }
        }

        /// <summary>
        /// Packs the contents of the folder named by /filesToPacking="dir\*" (the trailing \* or /*
        /// means "what is inside") into the zip /archivePath.
        /// </summary>
        private static int Pack(Dictionary<string, string> switches)
        {
            RequireFormat(switches, "zip");
            var source = Require(switches, "filesToPacking");
            if (source.EndsWith("\\*") || source.EndsWith("/*"))
            {
                source = source.Substring(0, source.Length - 2);
            }
            source = Path.GetFullPath(source.Replace('\\', '/'));
            var archive = Path.GetFullPath(Require(switches, "archivePath").Replace('\\', '/'));

            if (!Directory.Exists(source))
            {
                throw new DirectoryNotFoundException("the folder \"" + source + "\" does not exist.");
            }
            if (File.Exists(archive))
            {
                File.Delete(archive);
            }
            ZipFile.CreateFromDirectory(source, archive, CompressionLevel.Optimal, false);
            return 0;
        }

        /// <summary>
        /// Extracts the 7z /archivePath into /destinationPath with "7z x".
        /// </summary>
        private static int Unpack(Dictionary<string, string> switches)
        {
            RequireFormat(switches, "7z");
            var destination = Path.GetFullPath(Require(switches, "destinationPath").Replace('\\', '/'));
            var archive = Path.GetFullPath(Require(switches, "archivePath").Replace('\\', '/'));
            if (!File.Exists(archive))
            {
                throw new FileNotFoundException("the archive \"" + archive + "\" does not exist.");
            }
            Directory.CreateDirectory(destination);

            var startInfo = new ProcessStartInfo("7z", "x -y -bd " + Quote("-o" + destination) + " " + Quote(archive))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            };
            Process process;
            try
            {
                process = Process.Start(startInfo);
            }
            catch (Exception ex)
            {
                throw new Exception("cannot run 7z (Debian package p7zip-full): " + ex.Message, ex);
            }
            using (process)
            {
                var error = process.StandardError.ReadToEndAsync();
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    Console.Error.WriteLine(output.Trim());
                    Console.Error.WriteLine(error.Result.Trim());
                    Console.Error.WriteLine("GetSystemInfo: 7z exit code " + process.ExitCode + ".");
                    return 3;
                }
            }
            return 0;
        }

        /// <summary>
        /// Quotes one argument for Mono's process start, which splits the line the way a POSIX
        /// shell does.
        /// </summary>
        private static string Quote(string argument)
        {
            var escaped = new StringBuilder();
            foreach (var c in argument)
            {
                if (c == '\\' || c == '"' || c == '$' || c == '`')
                {
                    escaped.Append('\\');
                }
                escaped.Append(c);
            }
            return "\"" + escaped + "\"";
        }

        /// <summary>
        /// Writes GetSystemInfo_&lt;host&gt;.txt with the host, system, processor, memory and disks of
        /// this machine, read from /proc and /etc.
        /// </summary>
        private static void WriteReport(string folder)
        {
            folder = Path.GetFullPath(folder.Replace('\\', '/'));
            Directory.CreateDirectory(folder);
            var hostName = ReadFirstLine("/proc/sys/kernel/hostname") ?? Environment.MachineName;

            var report = new StringBuilder();
            report.AppendLine("System information report");
            report.AppendLine("Created: " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss zzz", CultureInfo.InvariantCulture));
            report.AppendLine();

            report.AppendLine("[Computer]");
            report.AppendLine("Host name: " + hostName);
            report.AppendLine("Domain name: " + (ReadFirstLine("/proc/sys/kernel/domainname") ?? string.Empty));
            report.AppendLine("User: " + Environment.UserName);
            report.AppendLine("Uptime: " + FormatUptime(ReadFirstLine("/proc/uptime")));
            report.AppendLine();

            report.AppendLine("[Operating system]");
            report.AppendLine("Name: " + ReadOsReleaseName());
            report.AppendLine("Kernel: " + ReadFirstLine("/proc/sys/kernel/ostype") + " " + ReadFirstLine("/proc/sys/kernel/osrelease"));
            report.AppendLine("Kernel build: " + ReadFirstLine("/proc/sys/kernel/version"));
            report.AppendLine("Runtime: Mono " + Type.GetType("Mono.Runtime")?.GetMethod("GetDisplayName",
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.Invoke(null, null));
            report.AppendLine();

            report.AppendLine("[Processor]");
            AppendCpu(report);
            report.AppendLine();

            report.AppendLine("[Memory]");
            AppendMemory(report);
            report.AppendLine();

            report.AppendLine("[Disks]");
            AppendMounts(report);

            File.WriteAllText(Path.Combine(folder, "GetSystemInfo_" + hostName + ".txt"), report.ToString());
        }

        private static string ReadFirstLine(string path)
        {
            try
            {
                return File.ReadLines(path).FirstOrDefault()?.Trim();
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        private static string ReadOsReleaseName()
        {
            foreach (var path in new[] { "/etc/os-release", "/usr/lib/os-release" })
            {
                if (File.Exists(path))
                {
                    var line = File.ReadLines(path).FirstOrDefault(l => l.StartsWith("PRETTY_NAME="));
                    if (line != null)
                    {
                        return line.Substring("PRETTY_NAME=".Length).Trim('"');
                    }
                }
            }
            return "unknown";
        }

        private static string FormatUptime(string uptimeLine)
        {
            double seconds;
            if (uptimeLine == null
                || !double.TryParse(uptimeLine.Split(' ')[0], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
            {
                return "unknown";
            }
            var uptime = TimeSpan.FromSeconds(seconds);
            return string.Format(CultureInfo.InvariantCulture, "{0} d {1:00}:{2:00}:{3:00}",
                uptime.Days, uptime.Hours, uptime.Minutes, uptime.Seconds);
        }

        private static void AppendCpu(StringBuilder report)
        {
            var lines = File.ReadAllLines("/proc/cpuinfo");
            Func<string, string> first = key => lines
                .Where(l => l.StartsWith(key) && l.IndexOf(':') > 0 && l.Substring(0, l.IndexOf(':')).Trim() == key)
                .Select(l => l.Substring(l.IndexOf(':') + 1).Trim())
                .FirstOrDefault();
            var logical = lines.Count(l => l.StartsWith("processor") && l.Substring(0, l.IndexOf(':')).Trim() == "processor");

            report.AppendLine("Model: " + (first("model name") ?? first("Model") ?? "unknown"));
            report.AppendLine("Vendor: " + (first("vendor_id") ?? "unknown"));
            report.AppendLine("Logical processors: " + logical);
            report.AppendLine("Cores per package: " + (first("cpu cores") ?? "unknown"));
            report.AppendLine("Clock (MHz): " + (first("cpu MHz") ?? "unknown"));
            report.AppendLine("Cache: " + (first("cache size") ?? "unknown"));
        }

        private static void AppendMemory(StringBuilder report)
        {
            var wanted = new[] { "MemTotal", "MemFree", "MemAvailable", "Buffers", "Cached", "SwapTotal", "SwapFree" };
            foreach (var line in File.ReadLines("/proc/meminfo"))
            {
                var colon = line.IndexOf(':');
                if (colon > 0 && wanted.Contains(line.Substring(0, colon)))
                {
                    report.AppendLine(line.Substring(0, colon) + ": " + line.Substring(colon + 1).Trim());
                }
            }
        }

        /// <summary>
        /// Lists the mounts of block devices with their file system, size and free space.
        /// </summary>
        private static void AppendMounts(StringBuilder report)
        {
            foreach (var line in File.ReadLines("/proc/mounts"))
            {
                var fields = line.Split(' ');
                if (fields.Length < 4 || !fields[0].StartsWith("/"))
                {
                    continue;
                }
                var mountPoint = UnescapeMountField(fields[1]);
                var size = string.Empty;
                try
                {
                    var drive = new DriveInfo(mountPoint);
                    size = string.Format(CultureInfo.InvariantCulture, ", size {0:0.0} GB, free {1:0.0} GB",
                        drive.TotalSize / 1073741824.0, drive.AvailableFreeSpace / 1073741824.0);
                }
                catch (Exception)
                {
                    // Size stays unknown for a mount the runtime cannot query.
                }
                report.AppendLine(UnescapeMountField(fields[0]) + " on " + mountPoint + ", type " + fields[2]
                    + ", options " + fields[3] + size);
            }
        }

        /// <summary>
        /// /proc/mounts writes space, tab, newline and backslash as octal escapes such as \040.
        /// </summary>
        private static string UnescapeMountField(string field)
        {
            var result = new StringBuilder();
            for (var i = 0; i < field.Length; i++)
            {
                if (field[i] == '\\' && i + 3 < field.Length
                    && field.Substring(i + 1, 3).All(c => c >= '0' && c <= '7'))
                {
                    result.Append((char)Convert.ToInt32(field.Substring(i + 1, 3), 8));
                    i += 3;
                }
                else
                {
                    result.Append(field[i]);
                }
            }
            return result.ToString();
        }
    }
}
