/*
 * Drives ExecuteGsiViewModel over an application configured with only the named modules, writing
 * to a unique temporary zip and recording every progress event. xUnit builds a new instance for
 * each test, so each test gets its own report path and progress list. Dispose deletes the report,
 * and File.Delete does not throw when no report was made.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using SyviTec.GUIViewAndController;
using SyviTec.GUIViewAndController.GUI.Forms;
using Xunit;

namespace GSI.Tests
{
    public class ViewModelTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so repeated or parallel runs do not
        /// share a file.
        /// </summary>
        private readonly string _report = Path.Combine(Path.GetTempPath(), "gsi-vm-" + Guid.NewGuid().ToString("N") + ".zip");
        private readonly List<OverallProgressChangedEventArgs> _progress = new List<OverallProgressChangedEventArgs>();

        public void Dispose()
        {
            File.Delete(_report);
        }

        private ExecuteGsiViewModel CreateViewModel(params string[] modules)
        {
            var application = GsiRun.CreateApplication(GsiRun.CreateResolver(), GsiRun.ConfigureOnly(modules), null);
            var viewModel = new ExecuteGsiViewModel(application) { OutputReportArchivePath = _report };
            // Attached before Run so every event is captured, including the final one.
            viewModel.ExecutionProgressChanged += (sender, e) => _progress.Add(e);
            return viewModel;
        }

        /// <summary>
        /// Drops events without a module name, and Distinct keeps each module once in first-seen
        /// order.
        /// </summary>
        private IEnumerable<string> ReportedModules => _progress.Select(e => e.ModuleName).Where(name => !string.IsNullOrEmpty(name)).Distinct();

        [Fact]
        public void RunMakesTheReportAndReportsModuleNamesUpToHundredPercent()
        {
            CreateViewModel("MinifilterDriversCollect").Run();

            Assert.Contains("Filter_manager.txt", GsiRun.ReadZip(_report).Keys);
            // Events carry the module's display name, not its configuration name.
            Assert.Equal(new[] { "Minifilter drivers" }, ReportedModules);
            Assert.Equal(100, _progress.Last().Progress);
        }

        [Fact]
        public void StopAfterTheFirstModuleSkipsTheRestAndMakesNoReport()
        {
            var viewModel = CreateViewModel("MinifilterDriversCollect", "SystemServicesAndDriversCollect");
            // The worker is never started. It only serves as the cancellation source, and
            // CancelAsync needs WorkerSupportsCancellation set or it throws.
            var worker = new BackgroundWorker { WorkerSupportsCancellation = true };
            viewModel.SetExecutionCancelProvider(new ExecutionCancellator(worker));
            // Cancels at the first event that names a module, so the second module must never
            // report.
            viewModel.ExecutionProgressChanged += (sender, e) =>
            {
                if (!string.IsNullOrEmpty(e.ModuleName))
                    worker.CancelAsync();
            };

            viewModel.Run();

            Assert.Single(ReportedModules);
            // A cancelled run leaves no report file.
            Assert.False(File.Exists(_report));
        }

        [Fact]
        public void ReportFileExistenceIsCheckedAtTheOutputPath()
        {
            // No modules are needed here, and the report file does not exist yet.
            var viewModel = CreateViewModel();
            Assert.False(viewModel.IsReportFileAlreadyExists());

            File.WriteAllText(_report, "old report");
            Assert.True(viewModel.IsReportFileAlreadyExists());
        }

        [Fact]
        public void UncheckedAvzAndEventLogOptionsKeepThoseModulesFromRunning()
        {
            var viewModel = CreateViewModel("MinifilterDriversCollect", "AvzLogsCollector", "WinEvtCollector");
            // Both options start out checked.
            Assert.True(viewModel.IncludeAvzLogs && viewModel.IncludeWindowsEventLogs);

            viewModel.IncludeAvzLogs = false;
            viewModel.IncludeWindowsEventLogs = false;
            viewModel.Run();

            Assert.Equal(new[] { "Minifilter drivers" }, ReportedModules);
            // Comparing the whole key list means the zip holds exactly this one entry.
            Assert.Equal(new[] { "Filter_manager.txt" }, GsiRun.ReadZip(_report).Keys);
        }
    }
}
