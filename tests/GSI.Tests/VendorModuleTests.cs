/*
 * Runs single collection modules through GsiRun.Modules and checks the named entries they return.
 * Where a module needs product data, a TestInput first writes settings files, a program list or
 * uninstall registry values, and disposing it restores the machine. The folder constants have no
 * drive letter, so on Windows they resolve against the root of the current drive.
 */
using System;
using System.IO;
using SyviTec;
using Xunit;

namespace GSI.Tests
{
    public class VendorModuleTests
    {
        /// <summary>
        /// The folder of the assembly that defines AppArguments; the incompatible-software list is
        /// read and extended there.
        /// </summary>
        private static readonly string GsiFolder = Path.GetDirectoryName(typeof(AppArguments).Assembly.Location);
        private const string AvpFolder = "/Program Files/Daldario Anti-Virus";
        private const string AgentFolder = "/Program Files/Daldario Lab/NetworkAgent";

        /// <summary>
        /// Settings text with a header and two sections, each with a state, a setting, a stat. key
        /// and a report. Each value is a unique marker, so a Contains check proves that it came
        /// from this file.
        /// </summary>
        private const string AvpSettings = "product=GSI Test AV\nversion=9.8.7.6\n\n"
            + "[Scan_My_Computer]\nstate=Never run\nT3ScanSetting=t3-scan-setting\nstat.T3Scanned=t3-scan-stat\nreport=t3-scan-report\n\n"
            + "[Updater]\nstate=Stopped\nT3UpdateSetting=t3-update-setting\nstat.T3Downloaded=t3-update-stat\nreport=t3-update-report\n";

        [Fact]
        public void OldGsiWrapperPutsTheMachineReportIntoTheZip()
        {
            var entries = GsiRun.Modules("OldGsiWrapper");

            // Assert.Single with a predicate fails on zero matches or on more than one. The report
            // name varies between the prefix and ".txt".
            var report = Assert.Single(entries, entry => entry.Key.StartsWith("GetSystemInfo_") && entry.Key.EndsWith(".txt")).Value;
            Assert.StartsWith("System information report", report);
            Assert.Contains("[Operating system]", report);
        }

        [Fact]
        public void AvzLogsCollectorUnpacksAvzAndCopiesItsLogAndLogArchive()
        {
            var entries = GsiRun.Modules("AvzLogsCollector");

            // The log must begin with its expected heading followed by this machine's name, a zip
            // named avz_*.zip must be present, and nothing may be packed from the AvzTemp/ folder.
            Assert.StartsWith("AVZ stand-in scan of " + Environment.MachineName, entries["avz.log"]);
            Assert.Contains(entries.Keys, name => name.StartsWith("avz_") && name.EndsWith(".zip"));
            Assert.DoesNotContain(entries.Keys, name => name.StartsWith("AvzTemp/"));
        }

        [Fact]
        public void KlnagchkOutputCollectPutsTheAgentCheckLogIntoTheZip()
        {
            using (var input = new TestInput())
            {
                // AgentSettings names a server that the check cannot reach and sets a one-second
                // connect timeout, which leads to the unreachable result asserted below.
                input.WriteFile(AgentFolder + "/klnagchk.ini", AgentSettings("t3-agent-version"));

                var entries = GsiRun.Modules("KlnagchkOutputCollect");

                var log = entries["klnagchk_" + Environment.MachineName + ".txt"];
                Assert.Contains("Network Agent version: t3-agent-version", log);
                Assert.Contains("Result: the Administration Server is unreachable.", log);
            }
        }

        [Fact]
        public void KlnagchkOutputCollectAppendsTheX86AgentLogAfterABlankLine()
        {
            using (var input = new TestInput())
            {
                input.WriteFile(AgentFolder + "/klnagchk.ini", AgentSettings("t3-agent-version"));
                // Copies the program from the main folder so that the x86 folder holds a runnable
                // check; TestInput removes any folders it created.
                input.WriteFile("/Program Files (x86)/Daldario Lab/NetworkAgent/klnagchk.exe", File.ReadAllBytes(AgentFolder + "/klnagchk.exe"));
                input.WriteFile("/Program Files (x86)/Daldario Lab/NetworkAgent/klnagchk.ini", AgentSettings("t3-x86-agent-version"));

                var log = GsiRun.Modules("KlnagchkOutputCollect")["klnagchk_" + Environment.MachineName + ".txt"];

                // The second check's output begins after a CRLF blank line. Requiring x86Start > 0
                // proves that both parts exist, and passing the log makes a failure show its text.
                var x86Start = log.IndexOf("\r\n\r\nNetwork Agent connection check", StringComparison.Ordinal);
                Assert.True(x86Start > 0, log);
                // Checking each version in its own part also proves the order: main folder first,
                // then x86.
                Assert.Contains("Network Agent version: t3-agent-version", log.Substring(0, x86Start));
                Assert.Contains("Network Agent version: t3-x86-agent-version", log.Substring(x86Start));
            }
        }

        [Fact]
        public void IncompatiblesDetectorReportsInstalledSoftwareNamedInTheList()
        {
            const string product = "GSI T3 Incompatible Product";
            using (var input = new TestInput())
            {
                var list = Path.Combine(GsiFolder, "un_s_list.txt");
                // The leading "\n" keeps the product on its own line even if the list lacks a
                // final newline. The list's earlier text is restored on dispose.
                input.WriteFile(list, File.ReadAllText(list) + "\n" + product + "\n");
                // Writing under HKLM needs administrator rights. Since the key is new, disposing
                // deletes it.
                input.SetValue(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\GsiT3Product", "DisplayName", product);
                input.SetValue(@"HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\GsiT3Product", "DisplayVersion", "1.2.3");

                var entries = GsiRun.Modules("IncompatiblesDetector");

                // Each found product is expected as name, version and "(registry)".
                Assert.Contains(product + " 1.2.3 (registry)", entries["IncompatibleSoftware.rtf"]);
                // The module must not leave its own report file in the program folder.
                Assert.False(File.Exists(Path.Combine(GsiFolder, "un_s_report.rtf")));
            }
        }

        /// <summary>
        /// Each row gives the module, the entry name with {0} standing for the machine name
        /// (string.Format leaves names without it unchanged), and the text snippets that entry must
        /// contain.
        /// </summary>
        [Theory]
        [InlineData("AvpComSettingsCollector", "Avp Settings/AvpComSettings_Daldario Anti-Virus_{0}.txt",
            "[Scan_My_Computer]\r\nT3ScanSetting=t3-scan-setting", "[Updater]\r\nT3UpdateSetting=t3-update-setting")]
        [InlineData("AvpComStatisticsCollector", "Avp Task Statistic/TaskStatistics_Daldario Anti-Virus_{0}.txt",
            "Scan_My_Computer\tNever run", "T3Scanned: t3-scan-stat", "Updater\tStopped", "T3Downloaded: t3-update-stat")]
        [InlineData("CheckProductUpdatesByAvp", "Avp Task Report/UpdateReport_Daldario Anti-Virus.txt", "t3-update-report")]
        [InlineData("ScanMyComputerReport", "Avp Task Report/ScanReport_Daldario Anti-Virus.txt", "t3-scan-report")]
        public void AvpComModulesWriteTheProductDataOfEveryProfile(string module, string entry, params string[] expected)
        {
            using (var input = new TestInput())
            {
                input.WriteFile(AvpFolder + "/avp_settings.ini", AvpSettings);

                var entries = GsiRun.Modules(module);

                // Both the entry and the snippets are reduced to "\n", so the checks accept either
                // line ending.
                var text = entries[string.Format(entry, Environment.MachineName)].Replace("\r\n", "\n");
                Assert.All(expected, value => Assert.Contains(value.Replace("\r\n", "\n"), text));
                // The module must write only this one entry.
                Assert.Single(entries);
            }
        }

        [Fact]
        public void AvpComModulesWriteNothingWithoutAvpCom()
        {
            var avpCom = AvpFolder + "/avp.com";
            // Renaming hides the file, and the finally block renames it back even when the
            // assertion fails.
            File.Move(avpCom, avpCom + ".t3-hidden");
            try
            {
                // None of the four modules may produce an entry when the file is missing.
                Assert.Empty(GsiRun.Modules("AvpComSettingsCollector", "AvpComStatisticsCollector", "CheckProductUpdatesByAvp", "ScanMyComputerReport"));
            }
            finally
            {
                File.Move(avpCom + ".t3-hidden", avpCom);
            }
        }

        private static string AgentSettings(string version)
        {
            // Newline-separated key=value lines read by the agent check.
            return "AgentVersion=" + version + "\nServerAddress=ksc.gsi-test.invalid\nServerPort=14000\nServerSslPort=13000\nUseSsl=yes\nConnectTimeoutSeconds=1\n";
        }
    }
}
