/*
 * Checks the system modules that run external commands or read WMI results, and the
 * CommandOutputRequestHelper and IProcessRunUtils helpers they build on. Module tests call
 * GsiRun.Modules and look for sections, each written as a description line, a "Command:" line and
 * the output, all ending in \r\n. Helper tests build requests from the resolver's ILogger and
 * IProcessRunUtils. They run small programs through sh, printf and pwd to check decoding, working
 * directory, exit codes, stream draining and timeouts. A temp file made by a test is removed in
 * its finally block.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using Xunit;

namespace GSI.Tests
{
    public class SystemModuleTests
    {
        /// <summary>
        /// Tests write WMI query results here as text files, one per namespace and class such as
        /// cimv2/Win32_QuickFixEngineering.txt, for the modules to report.
        /// </summary>
        private static readonly string Wmi = Path.Combine(Environment.GetEnvironmentVariable("SystemRoot"), "System32/wbem/StandIn/root");

        [Fact]
        public void MinifilterDriversCollectWritesTheThreeFltmcSections()
        {
            // The first name in /proc/filesystems must show up in the report, so the report has to
            // carry real command output and not just headers.
            var fileSystem = File.ReadLines("/proc/filesystems").First().Split('\t').Last();

            var report = GsiRun.Modules("MinifilterDriversCollect")["Filter_manager.txt"];

            // Each of the three sections is a description line, a Command: line and the command's
            // output.
            Assert.Contains("Lists the Filters currently registered in the system:\r\nCommand: fltmc filters\r\n", report);
            Assert.Contains("Lists the Instances for a Filter or Volume currently registered in the system:\r\nCommand: fltmc instances\r\n", report);
            Assert.Contains("Lists all volumes / RDRs in the system:\r\nCommand: fltmc volumes\r\n", report);
            Assert.Contains(fileSystem, report);
        }

        [Fact]
        public void SystemServicesAndDriversCollectWritesTheScQueryToServicesTxt()
        {
            var fileSystem = File.ReadLines("/proc/filesystems").First().Split('\t').Last();

            var report = GsiRun.Modules("SystemServicesAndDriversCollect")["Services.txt"];

            // The report must begin with the sc query header and list a service named after that
            // file system.
            Assert.StartsWith("Enumerates all services & drivers:\r\nCommand: sc query state= all type= all\r\n", report);
            Assert.Contains("SERVICE_NAME: " + fileSystem + "\r\n", report);
        }

        [Fact]
        public void NetworkDiagnosticsWritesEveryCommandSectionAndTheWfpStateFile()
        {
            var report = GsiRun.Modules("NetworkDiagnostics")["Network_diagnostics.txt"];

            var headers = new[]
            {
                "The tracert command to activation server result:", "The tracert command to Daldario Public update source result:",
                "The ipconfig /all command result:", "ipv4 route table:", "ipv6 route table:", "ipv4 subinterface:", "ipv6 subinterface:", "wfp filters:"
            };
            // Each header must stand on its own line. IndexOf gives -1 for a missing one, and
            // comparing the positions with their sorted copy requires the sections to appear in
            // the listed order.
            var positions = headers.Select(header => report.IndexOf("\r\n" + header + "\r\n", StringComparison.Ordinal)).ToArray();
            Assert.DoesNotContain(-1, positions);
            Assert.Equal(positions.OrderBy(position => position), positions);
            Assert.Contains("Windows IP Configuration", report);
            // Only the text after the wfp filters header is searched, so the XML must sit in that
            // section. No wfpstate_*.xml file may be left in the local temp folder afterwards.
            Assert.Contains("<wfpstate>", report.Substring(report.IndexOf("wfp filters:", StringComparison.Ordinal)));
            Assert.Empty(Directory.GetFiles(CommonConstants.LocalTempPath, "wfpstate_*.xml"));
        }

        [Fact]
        public void WindowsHotfixInstalledColectorWritesTheCountAndTheSortedHotfixIds()
        {
            using (var input = new TestInput())
            {
                // The two hotfixes are given out of order. The report must start with the count
                // and then list the IDs in ascending order.
                input.WriteFile(Wmi + "/cimv2/Win32_QuickFixEngineering.txt",
                    "HotFixID    : KB9000002\r\nDescription : Update\r\n\r\nHotFixID    : KB9000001\r\nDescription : Security Update\r\n");

                // Splitting on both line endings and dropping empty lines makes the comparison
                // ignore blank lines and line-ending style.
                var lines = GsiRun.Modules("WindowsHotfixInstalledColector")["WindowsUpdateLog/windowshotfixes.txt"]
                    .Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);

                Assert.Equal(new[] { "Hotfix(s): 2 Hotfix(s) Installed.", "KB9000001", "KB9000002" }, lines);
            }
        }

        [Theory]
        [InlineData("1", true)]
        [InlineData("3", false)]
        public void WscRegistrationInfoCollectorWritesTheProductsExceptOnAServer(string productType, bool written)
        {
            using (var input = new TestInput())
            {
                // ProductType 1 must produce the report and 3 must produce no entries at all; the
                // antivirus and firewall records are the same in both rows.
                input.WriteFile(Wmi + "/cimv2/Win32_OperatingSystem.txt", "Caption     : GSI T3 Windows\r\nProductType : " + productType + "\r\n");
                input.WriteFile(Wmi + "/SecurityCenter2/AntivirusProduct.txt", "displayName  : GSI T3 Antivirus\r\nproductState : 397568\r\n");
                input.WriteFile(Wmi + "/SecurityCenter2/FirewallProduct.txt", "displayName  : GSI T3 Firewall\r\nproductState : 266256\r\n");

                var entries = GsiRun.Modules("WscRegistrationInfoCollector");

                if (written)
                {
                    var report = entries["Windows_Security_Center_Info.txt"];
                    // (?s) lets '.' cross line breaks. The antivirus section must come first, with
                    // a line of 100 dashes separating it from the firewall section.
                    Assert.Matches("(?s)^Virus protection status: .*GSI T3 Antivirus.*-{100}\r\nFirewall status: .*GSI T3 Firewall", report);
                }
                else
                {
                    Assert.Empty(entries);
                }
            }
        }

        [Fact]
        public void WinEvtCollectorExportsTheApplicationAndDaldarioLogs()
        {
            const string appSource = "GsiT3AppSource";
            const string daldarioSource = "GsiT3DaldarioSource";
            // Records what existed beforehand so that cleanup deletes only the logs this test
            // created.
            var applicationExisted = EventLog.Exists("Application");
            // An existing log whose name starts with the prefix is reused. Otherwise a log with
            // the prefixed test name is created along with its event source.
            var daldarioLog = EventLog.GetEventLogs().Select(log => log.Log).FirstOrDefault(log => log.StartsWith("Daldario"));
            var daldarioCreated = daldarioLog == null;
            daldarioLog = daldarioLog ?? "Daldario GSI Test";
            try
            {
                EventLog.CreateEventSource(appSource, "Application");
                EventLog.CreateEventSource(daldarioSource, daldarioLog);
                EventLog.WriteEntry(appSource, "t3 application message");
                EventLog.WriteEntry(daldarioSource, "t3 daldario message");

                var entries = GsiRun.Modules("WinEvtCollector");

                Assert.Contains("t3 application message", entries["Eventlogs/Application.evtx"]);
                // Each log is exported to its own .evtx entry named after the log.
                Assert.Contains("t3 daldario message", entries["Eventlogs/" + daldarioLog + ".evtx"]);
            }
            finally
            {
                // Runs whether or not the asserts passed, removing both test sources.
                foreach (var source in new[] { appSource, daldarioSource }.Where(EventLog.SourceExists))
                {
                    EventLog.DeleteEventSource(source);
                }
                if (!applicationExisted && EventLog.Exists("Application"))
                {
                    EventLog.Delete("Application");
                }
                if (daldarioCreated && EventLog.Exists(daldarioLog))
                {
                    EventLog.Delete(daldarioLog);
                }
            }
        }

        [Theory]
        [InlineData(437, "\u00C4")]
        public void CommandOutputIsDecodedWithTheRequestEncodingAndAppendedUnderItsHeader(int codePage, string decoded)
        {
            var file = Path.GetTempFileName();
            try
            {
                var resolver = GsiRun.CreateResolver();
                // printf turns the octal escape into one raw byte, which the helper must decode
                // with the request's code page. The InlineData gives the text expected for that
                // code page.
                var request = new CommandOutputRequestHelper(resolver.Resolve<ILogger>(), resolver.Resolve<IProcessRunUtils>(),
                    "printf", @"'\216'", encoding: Encoding.GetEncoding(codePage), header: "T3 header:");

                request.MakeRequest();
                request.AppendOutputToFile(file, addHeader: true, addCommand: true);

                // Expected text is the header, a Command line built from the program and its
                // arguments, then the decoded output, each ending in \r\n.
                Assert.Equal("T3 header:\r\nCommand: printf '\\216'\r\n" + decoded + "\r\n", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CommandOutputOfAProgramThatCannotStartRecordsTheException()
        {
            var file = Path.GetTempFileName();
            try
            {
                var resolver = GsiRun.CreateResolver();
                // A program that cannot be started does not throw out of MakeRequest. The
                // exception is kept, and AppendOutputToFile writes it when addException is set.
                var request = new CommandOutputRequestHelper(resolver.Resolve<ILogger>(), resolver.Resolve<IProcessRunUtils>(),
                    "gsi-t3-missing-program", "x", encoding: Encoding.UTF8);

                request.MakeRequest();
                request.AppendOutputToFile(file, addException: true);

                // The exception line is followed by the empty-output line, and the file holds
                // nothing else.
                Assert.Matches("^Exception: Can't start process 'gsi-t3-missing-program x'.*\r\nCommand 'gsi-t3-missing-program x' output is empty.\r\n$", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void CommandOutputRunsInTheRequestsWorkingDirectory()
        {
            var resolver = GsiRun.CreateResolver();
            var request = new CommandOutputRequestHelper(resolver.Resolve<ILogger>(), resolver.Resolve<IProcessRunUtils>(),
                "pwd", workingDirectory: "/usr/share", encoding: Encoding.UTF8);

            request.MakeRequest();

            // Content keeps the program's own trailing newline.
            Assert.Equal("/usr/share\n", request.Content);
        }

        [Fact]
        public void ProgramOutputIsReadWhileTheProgramFillsItsErrorStream()
        {
            var processRunUtils = GsiRun.CreateResolver().Resolve<IProcessRunUtils>();
            // Writing 200000 bytes to stderr exceeds a usual pipe buffer, so the child blocks
            // unless stderr is drained while stdout is read.
            var settings = new ProcessStartSettings("sh", "-c \"head -c 200000 /dev/zero >&2; echo t3-output\"", null, TimeSpan.FromSeconds(30));

            string output = null;
            // Reading on a background thread with a 30-second Join turns a deadlock into a test
            // failure. Because the thread is a background thread, a stuck read does not keep the
            // test process alive.
            var reader = new Thread(() => output = processRunUtils.GetProgramOutput(settings, Encoding.UTF8)) { IsBackground = true };
            reader.Start();

            Assert.True(reader.Join(TimeSpan.FromSeconds(30)), "The program output was not read");
            Assert.Equal("t3-output\n", output);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ProgramOutputOfANonZeroExitFailsOnlyWhenTheExitCodeIsChecked(bool checkZeroExitCode)
        {
            var processRunUtils = GsiRun.CreateResolver().Resolve<IProcessRunUtils>();
            // The fifth argument sets whether a non-zero exit code counts as an error; the script
            // prints its output and then exits with 3.
            var settings = new ProcessStartSettings("sh", "-c \"echo t3-output; exit 3\"", null, TimeSpan.FromSeconds(30), checkZeroExitCode);

            if (checkZeroExitCode)
            {
                // With the check on, the exception message ends with the exit code. With it off,
                // the output is returned as usual.
                Assert.EndsWith("exit code: 3", Assert.ThrowsAny<Exception>(() => processRunUtils.GetProgramOutput(settings, Encoding.UTF8)).Message);
            }
            else
            {
                Assert.Equal("t3-output\n", processRunUtils.GetProgramOutput(settings, Encoding.UTF8));
            }
        }

        [Fact]
        public void ProgramOutputFileRunPastItsTimeoutIsKilledAndItsFileRemoved()
        {
            var file = Path.Combine(Path.GetTempPath(), "gsi-t3-" + Guid.NewGuid().ToString("N") + ".txt");
            var processRunUtils = GsiRun.CreateResolver().Resolve<IProcessRunUtils>();
            // exec replaces the shell with sleep, so the started process itself sleeps 20 seconds
            // after writing the partial file; the timeout is 1 second.
            var settings = new ProcessStartSettings("sh", "-c \"echo partial > '" + file + "'; exec sleep 20\"", null, TimeSpan.FromSeconds(1));
            var watch = Stopwatch.StartNew();

            // The timeout surfaces as TimeoutException. An elapsed time under 10 seconds shows the
            // process was killed and not waited out, and both the partial output and the .result
            // file must be gone.
            Assert.Throws<TimeoutException>(() => processRunUtils.SaveProgramOutputFile(settings, file, file + ".result"));

            Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10));
            Assert.False(File.Exists(file));
            Assert.False(File.Exists(file + ".result"));
        }
    }
}
