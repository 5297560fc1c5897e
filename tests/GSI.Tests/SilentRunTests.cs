/*
 * Runs the built GSI.exe under mono as a separate process in a fresh temp folder, then inspects
 * its stderr and the zip it writes. The constructor writes a GSI.exe.config there that enables two
 * modules. xUnit builds a new instance for each test and calls Dispose afterwards, so each test
 * gets its own folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace GSI.Tests
{
    public class SilentRunTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "gsi-silent-" + Guid.NewGuid().ToString("N"));
        private readonly string _report;

        public SilentRunTests()
        {
            _report = Path.Combine(_folder, "r.zip");
            Directory.CreateDirectory(_folder);
            File.WriteAllText(Path.Combine(_folder, "GSI.exe.config"),
                "<configuration><userSettings><EnabledModules>"
                + "<setting name=\"MinifilterDriversCollect\"><value>True</value></setting>"
                + "<setting name=\"SystemServicesAndDriversCollect\"><value>True</value></setting>"
                + "</EnabledModules></userSettings></configuration>");
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        private string RunGsi(string arguments)
        {
            var gsi = Path.Combine(Path.GetDirectoryName(typeof(SilentRunTests).Assembly.Location), "GSI.exe");
            var start = new ProcessStartInfo("mono", "\"" + gsi + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                WorkingDirectory = _folder,
            };
            // Removing DISPLAY leaves the child process with no X display to use.
            start.EnvironmentVariables.Remove("DISPLAY");
            using (var process = Process.Start(start))
            {
                // Stdout is drained in the background while stderr is read to its end, so neither
                // pipe can fill up and block the child; the stdout text itself is discarded.
                process.StandardOutput.ReadToEndAsync();
                var error = process.StandardError.ReadToEnd();
                // Waits at most 120 seconds, failing the test instead of hanging.
                Assert.True(process.WaitForExit(120000), "GSI did not finish");
                return error;
            }
        }

        [Fact]
        public void SilentRunPacksTheModulesEnabledInTheCurrentFoldersSettings()
        {
            RunGsi("/silent /output \"" + _report + "\"");

            var entries = GsiRun.ReadZip(_report);
            // The report holds exactly the files of the two modules enabled in the working
            // folder's config.
            Assert.Equal(new[] { "Filter_manager.txt", "Services.txt" }, new SortedSet<string>(entries.Keys));
            Assert.Contains("Lists the Filters currently registered", entries["Filter_manager.txt"]);
        }

        [Fact]
        public void UnknownArgumentIsReportedOnStderrAndNoReportIsMade()
        {
            var error = RunGsi("/silent /nonsense /output \"" + _report + "\"");

            Assert.Contains("Invalid command line arguments: \"/nonsense\"", error);
            // The bad argument must stop the run before any report is written.
            Assert.False(File.Exists(_report));
        }
    }
}
