// Stand-in for the vendor's avz.exe scanner, used when running GSI under Mono on Linux: lists the
// running processes (/proc) and the autostart entries of this machine, writes the log to
// SpoolLog="file", works in TempFolder="folder" and puts a zip of the log into LOG beside itself.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;

namespace SyviTec.Stubs.Vendor
{
    public static class Avz
    {
        private const string LogFileName = "avz_log.txt";
        private const string RunKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string RunOnceKeyPath = @"SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce";

        /// <summary>
        /// The folder of this program. Mono cuts BaseDirectory at the last '/', which is wrong when
        /// the caller starts the program by a path with backslashes (Program Files\...\x.exe).
        /// </summary>
        private static readonly string OwnFolder = Path.GetDirectoryName(typeof(Avz).Assembly.Location.Replace('\\', '/'));

        [DllImport("libc", SetLastError = true)]
        private static extern long readlink(string path, byte[] buffer, ulong size);

        public static int Main(string[] args)
        {
            try
            {
                // The caller writes Name="value" pairs separated by spaces; names are case-insensitive.
                var parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (var arg in args)
                {
                    var equalsIndex = arg.IndexOf('=');
                    if (equalsIndex > 0)
                    {
                        parameters[arg.Substring(0, equalsIndex)] = arg.Substring(equalsIndex + 1).Trim('"');
                    }
                }

                string tempFolder;
                if (!parameters.TryGetValue("TempFolder", out tempFolder) || tempFolder.Length == 0)
                {
                    tempFolder = Path.Combine(Path.GetTempPath(), "avz_temp");
                }
                Directory.CreateDirectory(tempFolder);

                var hostName = Environment.MachineName;
                var started = DateTime.Now;
                var tempLog = Path.Combine(tempFolder, LogFileName);
                File.WriteAllText(tempLog, Scan(hostName, started));

                string spoolLog;
                if (parameters.TryGetValue("SpoolLog", out spoolLog) && spoolLog.Length > 0)
                {
                    var spoolFolder = Path.GetDirectoryName(Path.GetFullPath(spoolLog));
                    Directory.CreateDirectory(spoolFolder);
                    File.Copy(tempLog, spoolLog, true);
                }

                var logFolder = Path.Combine(OwnFolder, "LOG");
                Directory.CreateDirectory(logFolder);
                var zipPath = Path.Combine(logFolder, "avz_" + hostName + "_"
                    + started.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".zip");
                using (var zip = ZipFile.Open(zipPath, ZipArchiveMode.Create))
                {
                    zip.CreateEntryFromFile(tempLog, LogFileName);
                }
                File.Delete(tempLog);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("avz: " + ex.Message);
                return 1;
            }
        }

        private static string Scan(string hostName, DateTime started)
        {
            var log = new StringBuilder();
            log.AppendLine("AVZ stand-in scan of " + hostName + ", started "
                + started.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            log.AppendLine();

            var processCount = AppendProcesses(log);
            log.AppendLine();

            var autostartCount = 0;
            log.AppendLine("Autostart entries:");
            autostartCount += AppendDesktopEntries(log, "/etc/xdg/autostart");
            var home = Environment.GetEnvironmentVariable("HOME");
            if (!string.IsNullOrEmpty(home))
            {
                autostartCount += AppendDesktopEntries(log, Path.Combine(home, ".config/autostart"));
            }
            autostartCount += AppendSystemdUnits(log, "/etc/systemd/system");
            autostartCount += AppendInitScripts(log, "/etc/init.d");
            autostartCount += AppendCrontabs(log);
            autostartCount += AppendRunKeys(log, "HKLM", Registry.LocalMachine);
            autostartCount += AppendRunKeys(log, "HKCU", Registry.CurrentUser);
            log.AppendLine();

            log.AppendLine("Processes: " + processCount + ", autostart entries: " + autostartCount);
            log.AppendLine("Scan finished " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
            return log.ToString();
        }

        private static int AppendProcesses(StringBuilder log)
        {
            log.AppendLine("Running processes (PID, parent PID, UID, name, executable):");
            var count = 0;
            var pids = Directory.GetDirectories("/proc")
                .Select(Path.GetFileName)
                .Where(name => name.All(char.IsDigit))
                .Select(int.Parse)
                .OrderBy(pid => pid);
            foreach (var pid in pids)
            {
                var folder = "/proc/" + pid.ToString(CultureInfo.InvariantCulture);
                try
                {
                    var status = File.ReadAllLines(folder + "/status")
                        .Where(line => line.IndexOf(':') > 0)
                        .GroupBy(line => line.Substring(0, line.IndexOf(':')))
                        .ToDictionary(group => group.Key, group => group.First().Substring(group.Key.Length + 1).Trim());
                    // Command lines are left out: they may hold passwords and the log goes into a report.
                    var uid = status.ContainsKey("Uid") ? status["Uid"].Split('\t')[0] : "?";
                    log.AppendLine(string.Join("\t", pid, status["PPid"], uid, status["Name"], ReadLink(folder + "/exe") ?? "-"));
                    count++;
                }
                catch (IOException)
                {
                    // The process ended while it was being read.
                }
            }
            return count;
        }

        private static string ReadLink(string path)
        {
            var buffer = new byte[4096];
            var length = readlink(path, buffer, (ulong)buffer.Length);
            return length <= 0 ? null : Encoding.UTF8.GetString(buffer, 0, (int)length);
        }

        private static int AppendDesktopEntries(StringBuilder log, string folder)
        {
            if (!Directory.Exists(folder))
            {
                return 0;
            }
            var count = 0;
            foreach (var file in Directory.GetFiles(folder, "*.desktop").OrderBy(f => f))
            {
                var lines = File.ReadAllLines(file);
                var exec = lines.FirstOrDefault(line => line.StartsWith("Exec="));
                var hidden = lines.Any(line => line.Trim() == "Hidden=true");
                log.AppendLine("  XDG autostart\t" + file + "\t" + (exec == null ? "-" : exec.Substring(5))
                    + (hidden ? "\t(hidden)" : string.Empty));
                count++;
            }
            return count;
        }

        /// <summary>
        /// Enabled systemd units are the links in the *.wants folders of /etc/systemd/system.
        /// </summary>
        private static int AppendSystemdUnits(StringBuilder log, string folder)
        {
            if (!Directory.Exists(folder))
            {
                return 0;
            }
            var count = 0;
            foreach (var wants in Directory.GetDirectories(folder, "*.wants").OrderBy(f => f))
            {
                foreach (var unit in Directory.GetFileSystemEntries(wants).OrderBy(f => f))
                {
                    log.AppendLine("  systemd unit\t" + Path.GetFileName(unit) + "\twanted by "
                        + Path.GetFileName(wants).Replace(".wants", string.Empty) + "\t" + (ReadLink(unit) ?? unit));
                    count++;
                }
            }
            return count;
        }

        private static int AppendInitScripts(StringBuilder log, string folder)
        {
            if (!Directory.Exists(folder))
            {
                return 0;
            }
            var count = 0;
            foreach (var script in Directory.GetFiles(folder).OrderBy(f => f))
            {
                log.AppendLine("  init script\t" + script);
                count++;
            }
            if (File.Exists("/etc/rc.local"))
            {
                log.AppendLine("  init script\t/etc/rc.local");
                count++;
            }
            return count;
        }

        private static int AppendCrontabs(StringBuilder log)
        {
            var files = new List<string> { "/etc/crontab" };
            foreach (var folder in new[] { "/etc/cron.d", "/var/spool/cron/crontabs" })
            {
                if (Directory.Exists(folder))
                {
                    files.AddRange(Directory.GetFiles(folder).OrderBy(f => f));
                }
            }
            var count = 0;
            foreach (var file in files.Where(File.Exists))
            {
                try
                {
                    foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()))
                    {
                        if (line.Length > 0 && !line.StartsWith("#") && !IsEnvironmentLine(line))
                        {
                            log.AppendLine("  cron\t" + file + "\t" + line);
                            count++;
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    log.AppendLine("  cron\t" + file + "\t(not readable)");
                }
            }
            return count;
        }

        /// <summary>
        /// A crontab line such as SHELL=/bin/sh sets a variable rather than scheduling a command.
        /// </summary>
        private static bool IsEnvironmentLine(string line)
        {
            var equalsIndex = line.IndexOf('=');
            return equalsIndex > 0 && !line.Substring(0, equalsIndex).Contains(' ');
        }

        /// <summary>
        /// The Run and RunOnce keys of the registry (Mono's registry store on Linux).
        /// </summary>
        private static int AppendRunKeys(StringBuilder log, string hiveName, RegistryKey hive)
        {
            var count = 0;
            foreach (var keyPath in new[] { RunKeyPath, RunOnceKeyPath })
            {
                using (var key = hive.OpenSubKey(keyPath))
                {
                    if (key == null)
                    {
                        continue;
                    }
                    foreach (var name in key.GetValueNames())
                    {
                        log.AppendLine("  registry\t" + hiveName + "\\" + keyPath + "\t" + name + "\t" + key.GetValue(name));
                        count++;
                    }
                }
            }
            return count;
        }
    }
}
