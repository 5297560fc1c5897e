/*
 * Runs a utility shipped next to the executable in silent mode, then moves the RTF report it
 * writes in its own folder into this module's log folder. The process runs hidden, with its
 * working directory set to the executable folder, which is also where the report is looked for.
 * The wait is bounded by the cancel request and a 15-minute limit.
 */
using System;
using System.Diagnostics;
using System.IO;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.IncompatiblesDetecting
{
    [Export(typeof(Module))]
    public class IncompatiblesDetector : Module
    {
        public IncompatiblesDetector(ILogger logger, IMgsiEnvironment mgsiEnvironment, IProcessRunUtils processRunUtils)
            : base(logger)
        {
            _mgsiEnvironment = mgsiEnvironment;
            _processRunUtils = processRunUtils;
            Priority = ModulePriority.Low;
        }

        public override string ModuleName
        {
            get { return "Detecting of incompatible software"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            var unsExePath = Path.Combine(_mgsiEnvironment.CurrentExecutableAssemblyPath, UtilityExeName);

            // A missing utility logs an error and produces no output file; the module still
            // returns normally.
            if (!File.Exists(unsExePath))
            {
                _logger.WriteError(@"Unable to find ""{0}"" file", unsExePath);
                return;
            }

            var processInfo = new ProcessStartInfo
            {
                CreateNoWindow = true,
                FileName = unsExePath,
                Arguments = "silent",
                WorkingDirectory = _mgsiEnvironment.CurrentExecutableAssemblyPath,
                WindowStyle = ProcessWindowStyle.Hidden
            };

            // Built from WorkingDirectory, so the report is expected beside the utility rather
            // than in LogFileBasePath.
            var reportPath = Path.Combine(processInfo.WorkingDirectory, "un_s_report.rtf");
            var targetReportPath = Path.Combine(LogFileBasePath, "IncompatibleSoftware.rtf");

            var executionResult = _processRunUtils.StartProcessAndWaitForExit(processInfo,
                cancelWaitProvider: () => IsCancelRequested,
                timeLimit: _maxExecutionTimeout);

            // A false result from StartProcessAndWaitForExit leaves any report where it is and
            // logs nothing here.
            if (executionResult)
            {
                if (File.Exists(reportPath))
                {
                    // File.Move throws if IncompatibleSoftware.rtf already exists in the target
                    // folder.
                    File.Move(reportPath, targetReportPath);
                }
                else
                {
                    _logger.WriteLog("{0} not exists, nothing to add to report.", reportPath);
                }
            }
        }

        private const string UtilityExeName = "un_s.exe";

        private readonly IMgsiEnvironment _mgsiEnvironment;
        private readonly IProcessRunUtils _processRunUtils;
        private readonly TimeSpan _maxExecutionTimeout = TimeSpan.FromMinutes(15);
    }
}
