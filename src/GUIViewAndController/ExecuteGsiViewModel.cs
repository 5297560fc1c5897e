/*
 * The view model behind MainForm: exposes the report path and the two optional modules as
 * bindable properties, runs the extraction with the form's cancel provider and forwards the
 * model's progress together with the name of the module that is running.
 */
using System;
using System.IO;
using SyviTec.Model;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.EventsSystem.EventArgs;

namespace SyviTec.GUIViewAndController
{
    public class ExecuteGsiViewModel
    {
        private readonly IGsiExecutionStarter _gsiExecutionStarter;

        private ICancelProvider _cancelProvider;

        public event EventHandler<OverallProgressChangedEventArgs> ExecutionProgressChanged;

        public ExecuteGsiViewModel(IGsiExecutionStarter gsiExecutionStarter)
        {
            _gsiExecutionStarter = gsiExecutionStarter;
            _gsiExecutionStarter.WorkingProcessChanded += OnWorkingProcessChanged;
        }

        /// <summary>
        /// Bound by name to the report path text box.
        /// </summary>
        public string OutputReportArchivePath
        {
            get { return _gsiExecutionStarter.DestinationArchivePath; }
            set { _gsiExecutionStarter.DestinationArchivePath = value; }
        }

        /// <summary>
        /// Bound by name to the "Include AVZ logs" check box.
        /// </summary>
        public bool IncludeAvzLogs
        {
            get { return GetModuleSettings(CommonConstants.AvzLogCollectorName).Enabled; }
            set { GetModuleSettings(CommonConstants.AvzLogCollectorName).Enabled = value; }
        }

        /// <summary>
        /// Bound by name to the "Include Windows event logs" check box.
        /// </summary>
        public bool IncludeWindowsEventLogs
        {
            get { return GetModuleSettings(CommonConstants.WindowsEventsCollectorName).Enabled; }
            set { GetModuleSettings(CommonConstants.WindowsEventsCollectorName).Enabled = value; }
        }

        public void SetExecutionCancelProvider(ICancelProvider cancelProvider)
        {
            _cancelProvider = cancelProvider;
        }

        public bool IsReportFileAlreadyExists()
        {
            return File.Exists(OutputReportArchivePath);
        }

        /// <summary>
        /// Runs the whole extraction on the calling thread. CannotCreateArchiveException is not
        /// caught here: the form shows it to the user.
        /// </summary>
        public void Run()
        {
            _gsiExecutionStarter.RunDataExtraction(_cancelProvider);
        }

        private IDataCollectorSettings GetModuleSettings(string moduleName)
        {
            return _gsiExecutionStarter.ModulesConfiguration.GetModuleSettings(moduleName);
        }

        private void OnWorkingProcessChanged(object sender, DataExtractionProgressChangedEventArgs e)
        {
            ExecutionProgressChanged?.Invoke(this, new OverallProgressChangedEventArgs(e.Progress, _gsiExecutionStarter.CurrentActionName));
        }
    }
}
