/*
 * Exports Windows event logs into files under LogFileBasePath. ExtractData asks for System,
 * Application and the EventLogNames.Daldario logs, in that order. ExportEventLog picks the method
 * from the OS major version: 6 or higher uses the native EvtExportLog to write .evtx files, 5 runs
 * wmic to back up .evt files, and any other version only logs an error. GetEventLogFileName maps
 * each enum value to a file name on version 5 and to a channel name on version 6 or higher.
 * Failures inside the two export methods are logged rather than thrown, so one failing log does
 * not stop the others.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi.Libs;
using SyviTec.Model.Modules.FilesProcessingModules.ServiceStuctures;

namespace SyviTec.Model.Modules.FilesProcessingModules.FilesCollectionModules
{
    [IEF.Export(typeof(Module))]
    public class WinEvtCollector : Module
    {
        static readonly TimeSpan WmicQueryExecutionTimeout = TimeSpan.FromMinutes(30);

        public WinEvtCollector(ILogger logger)
            : base(logger)
        {}

        public override string ModuleName => "Collecting Windows event logs";

        protected override string BaseDirectory => "Eventlogs";

        protected override void ExtractData(Action<int> setProgressValue)
        {
            _logger.WriteLog("Export event logs");
            ExportEventLog(EventLogNames.System);
            ExportEventLog(EventLogNames.Application);
            ExportEventLog(EventLogNames.Daldario);
        }

        private void ExportEventLog(EventLogNames eventLog)
        {
            if (Environment.OSVersion.Version.Major >= 6)
            {
                // On version 6 or higher this case does not use GetEventLogFileName; the matching
                // names come from EventLog.GetEventLogs. An exception from that call is outside
                // any try block and leaves ExtractData.
                if (eventLog == EventLogNames.Daldario)
                {
                    // The vendor's logs are exported one by one, taking every registered log whose
                    // name starts with "Daldario". If none match, nothing is exported.
                    var filteredEventLogNames =
                        EventLog.GetEventLogs()
                            .Select(eventlog => eventlog.Log)
                            .Where(logname => logname.StartsWith("Daldario"));
                    foreach (var eventLogName in filteredEventLogNames)
                    {
                        WevtApiExportEventLog(eventLogName);
                    }
                }
                else
                {
                    // For System or Application this gives the channel name, e.g. "System", which
                    // EvtExportLog takes as a channel path; the file becomes System.evtx.
                    var eventLogName = GetEventLogFileName(eventLog);
                    WevtApiExportEventLog(eventLogName);
                }
            }
            else if(Environment.OSVersion.Version.Major == 5)
            {
                WmicExportEventLog(eventLog);
            }
            else
            {
                _logger.WriteError("Unsupported operation system");
            }
        }

        private void WmicExportEventLog(EventLogNames eventLog)
        {
            try
            {
                // This call is inside the try block, so an unmapped log type is logged rather than
                // thrown.
                var eventLogName = GetEventLogFileName(eventLog);

                _logger.WriteLog("Export eventlog by wmic: {0}", eventLogName);
                var exportPath = string.Format("{0}.evt", GetEventLogExportPath(eventLogName));

                // Example: for System on version 5 the arguments are nteventlog where
                // filename='SysEvent' backupeventlog "<LogFileBasePath>\SysEvent.evt".
                var cmdArg = string.Format("nteventlog where filename='{0}' backupeventlog \"{1}\"", eventLogName, exportPath);
                // UseShellExecute must be false for CreateNoWindow to take effect, so wmic runs
                // without a console window.
                var si = new ProcessStartInfo
                {
                    FileName = "wmic",
                    Arguments = cmdArg,
                    UseShellExecute = false,
                    CreateNoWindow = true
                };

                var process = Process.Start(si);
                // Process.Start can return null; in that case nothing more is done or logged.
                if (process != null)
                {
                    _logger.WriteLog("wmic executed with arguments \"{0}\".", cmdArg);
                    // Waits at most WmicQueryExecutionTimeout, which is 30 minutes or 1,800,000
                    // ms. If the wait times out, the process is killed and no error is logged.
                    if (!process.WaitForExit(Convert.ToInt32(WmicQueryExecutionTimeout.TotalMilliseconds)))
                    {
                        process.Kill();
                    }
                    process.Dispose();
                }
            }
            catch (Exception e)
            {
                var lastWin32Error = Marshal.GetLastWin32Error();
                _logger.WriteError("An exception occurred while extracting event log {0} Last Win32 error is {1}", eventLog.ToString("G"), lastWin32Error);
                _logger.WriteError(e.ToString());
            }
        }

        /// <summary>
        /// Exports every event of the channel (query "*") to "&lt;name&gt;.evtx". A false return and
        /// a thrown exception are both logged, not rethrown.
        /// </summary>
        private void WevtApiExportEventLog(string eventLogFileName)
        {
            try
            {
                _logger.WriteLog("Export eventlog by wevapi: {0}", eventLogFileName);

                // The target is LogFileBasePath combined with the channel name plus .evtx, e.g.
                // Application.evtx.
                var exportPath = string.Format("{0}.evtx", GetEventLogExportPath(eventLogFileName));

                var exportSucceeded = wevtapi.EvtExportLog(IntPtr.Zero, eventLogFileName, "*", exportPath,
                    Model.CommonUtilites.WinApi.Enums.EventExportLogFlags.ChannelPath);
                if (!exportSucceeded)
                {
                    var lastWin32Error = Marshal.GetLastWin32Error();
                    _logger.WriteError("Unable to export \"{0}\" event log. Last Win32 error is {1}", eventLogFileName, lastWin32Error);
                }
            }
            catch (Exception e)
            {
                var lastWin32Error = Marshal.GetLastWin32Error();
                _logger.WriteError("An exception occurred while extracting event log {0} Last Win32 error is {1}", eventLogFileName, lastWin32Error);
                _logger.WriteError(e.ToString());
            }
        }

        private string GetEventLogExportPath(string eventLogName)
        {
            // Both export methods build their target path from this and append their own
            // extension; the path is logged at debug level.
            var exportPath = Path.Combine(LogFileBasePath, eventLogName);
            _logger.WriteDebug("Event log export path is \"{0}\"", exportPath);
            return exportPath;
        }

        /// <summary>
        /// The OS major version selects the naming: 5 gives file base names such as "SysEvent", and
        /// 6 or higher gives channel names such as "System". Any other version, or a value outside
        /// the four enum members, throws.
        /// </summary>
        private static string GetEventLogFileName(EventLogNames evtLog)
        {
            if (Environment.OSVersion.Version.Major == 5)
            {
                switch (evtLog)
                {
                    case EventLogNames.Application:
                        return "AppEvent";
                    case EventLogNames.System:
                        return "SysEvent";
                    case EventLogNames.Security:
                        return "SecEvent";
                    case EventLogNames.Daldario:
                        return "Sydara";
                    default:
                        throw new Exception("Unable to get eventlog name: unsupported event log type");
                }
            }
            if (Environment.OSVersion.Version.Major >= 6)
            {
                switch (evtLog)
                {
                    case EventLogNames.Application:
                        return "Application";
                    case EventLogNames.System:
                        return "System";
                    case EventLogNames.Security:
                        return "Security";
                    case EventLogNames.Daldario:
                        return "Daldario Event Log";
                    default:
                        throw new Exception("Unable to get eventlog name: unsupported event log type");
                }
            }
            throw new Exception("Unable to get eventlog name: unsupported operating system");
        }

        /// <summary>
        /// The order of these members has no effect on export order, which ExtractData sets.
        /// </summary>
        enum EventLogNames
        {
            Application,
            Security,
            System,
            Daldario
        };
    }
}
