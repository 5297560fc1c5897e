/*
 * Runs one data collection pass and reports its progress. The constructor creates the temporary
 * environment. RunDataExtraction prepares the report file at DestinationArchivePath, loads the
 * enabled modules, runs them in priority order into the shared temp path, and packs that path into
 * the archive unless cancelled. Failures of modules and of packing are collected instead of thrown
 * and are exposed through OccurredException; only a failure to prepare the report file escapes.
 * Progress moves from 0 to 2, then one step per module, then to 100, raising WorkingProcessChanded
 * on each change and once more at the start of every module.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Exceptions;
using SyviTec.Model.EventsSystem.EventArgs;

namespace SyviTec.Model
{
    internal class MGsiApplication : IGsiExecutionStarter
    {
        public event EventHandler<DataExtractionProgressChangedEventArgs> WorkingProcessChanded;
        private string _currentActionName;
        private int _commonDataExtractionProgress;
        private string _outputArchivePath;

        public string CurrentActionName
        {
            get { return _currentActionName; }
            // Null and empty both become string.Empty, so after the first assignment the getter
            // never returns null.
            private set { _currentActionName = (!string.IsNullOrEmpty(value)) ? value : string.Empty; }
        }

        public int CommonDataExtractionProgress
        {
            get { return _commonDataExtractionProgress; }
            private set
            {
                // The event fires only when the stored value actually changes. A value that fails
                // the percent check goes to the helper instead of being stored.
                if(CommonUtilites.PercentPropertiesSupport.PercentPropertiesUtilites.ValidPercent(value))
                {
                    bool raiseEvent = _commonDataExtractionProgress != value;
                    _commonDataExtractionProgress = value;
                    if(raiseEvent)
                        RaiseProgressChanged(value);
                }
                else
                {
                    CommonUtilites.PercentPropertiesSupport.PercentPropertiesUtilites.ThrowInvalidPercentPropertyValueException("CommonDataExtractionProgress", value);
                }
            }
        }
        /// <summary>
        /// The progress value at which module execution starts, so module steps share the remaining
        /// 98 points.
        /// </summary>
        private const int CommonProgressInitialValue = 2;

        /// <summary>
        /// Builds a new aggregate from everything collected so far on each read, or returns null
        /// when the list is empty. The list is not cleared between runs, so errors from earlier
        /// runs remain included.
        /// </summary>
        public Exceptions.AggregateException OccurredException
        {
            get
            {
                if(_exceptions.Any())
                {
                    return new Exceptions.AggregateException(string.Empty, _exceptions);
                }

                return null;
            }
        }

        private readonly List<Exception> _exceptions = new List<Exception>();
        private readonly ILogger _logger;
        private readonly IMgsiEnvironment _mGsiEnvironment;
        private readonly IGsiReportPacker _gsiReportPacker;
        private readonly IDataCollectionModulesProvider _modulesProvider;
        private IEnumerable<IModule> _modules;

        private CultureInfo _forcedEulaCultureInfo = null;

        public MGsiApplication(
            IDataCollectionModulesProvider dataCollectionModulesProvider,
            IMgsiEnvironment environment,
            IGsiReportPacker reportPacker,
            ILogger logger
        )
        {
            _logger = logger;
            _logger.WriteDebug("MGsiApplication constructor is invoked");
            _mGsiEnvironment = environment;
            _gsiReportPacker = reportPacker;
            _modulesProvider = dataCollectionModulesProvider;
            _exceptions.Clear();
            _logger.WriteDebug("Exceptions list is cleared");
            _mGsiEnvironment.CreateTempEnvironment();
            _logger.WriteLog(@"Temp environment for ""Get System Information"" tool is created.");
        }

        /// <summary>
        /// The randomly named temp root and all its contents are removed only when this object is
        /// finalized, so the root outlives RunDataExtraction, which only empties the report folder.
        /// </summary>
        ~MGsiApplication()
        {
            _logger.WriteLog("Erasing the temp environment for Get System Information...");
            _mGsiEnvironment.ClearTempEnvironment();
        }

        /// <summary>
        /// A failure while preparing the report is logged with its message and rethrown as
        /// CannotCreateArchiveException carrying only the path, without the original exception.
        /// </summary>
        public void RunDataExtraction(ICancelProvider cancelProvider)
        {
            try
            {
                _gsiReportPacker.PrepareToWriteReport(DestinationArchivePath);
            }
            catch(Exception exc)
            {
                _logger.WriteLine(@"an error occurred while trying to create a report file: """ + exc.Message + "\".");
                throw new CannotCreateArchiveException(DestinationArchivePath);
            }

            _modules = _modulesProvider.GetDataCollectorInstances();
            LoggingLoadedModules(_modules);
            // The backing field starts at 0, so on a first run this raises no event. On a repeat
            // run it drops from 100 to 0 and does raise one.
            CommonDataExtractionProgress = 0;

            // With no modules, no archive is created, but progress still reaches 100 and the
            // report folder is cleared.
            if(_modules.Any())
            {
                _logger.WriteLog("Enter to critical area...");

                try
                {
                    RunAllModules(cancelProvider);

                    // Packing is skipped only when a provider exists and reports cancellation.
                    if(cancelProvider == null || cancelProvider.IsCancelRequested == false)
                    {
                        _gsiReportPacker.CreateReportArchive(_mGsiEnvironment.TempPath, DestinationArchivePath);
                    }
                } 
                catch(Exception e)
                {
                    _exceptions.Add(e);
                }
            }

            // Reached after success, cancellation or a captured failure, so listeners always end
            // at 100 and the report folder is always emptied.
            CommonDataExtractionProgress = 100;
            _mGsiEnvironment.ClearTemp();
        }

        public IModulesConfiguration ModulesConfiguration
        {
            get
            {
                return _modulesProvider.ModulesSettings;
            }
        }

        public string LauncherDirectoryPath { get; set; }

        public string DestinationArchivePath
        {
            get { return _outputArchivePath; }
            set
            {
                // Normalization uses LauncherDirectoryPath as it is at assignment time, so that
                // property must be set first. Changing it later does not re-normalize an already
                // stored path.
                _outputArchivePath = SyviTec.CommonUtilites.NormalizeReportFileName(value, LauncherDirectoryPath);
            }
        }

        // EULA
        public CultureInfo EffectiveEulaCultureInfo
        {
            get
            {
                if (_forcedEulaCultureInfo != null)
                    return _forcedEulaCultureInfo;
                return CultureInfo.CurrentCulture;
            }
        }

        /// <summary>
        /// Null or empty clears the override, so the current culture applies again. A tag that
        /// CultureInfo rejects is only logged and leaves the previous override in place.
        /// </summary>
        public void ApplyEulaEffectiveLanguage(string ietfLanguageTag)
        {
            try
            {
                _forcedEulaCultureInfo = string.IsNullOrEmpty(ietfLanguageTag) ? null : CultureInfo.GetCultureInfoByIetfLanguageTag(ietfLanguageTag);
            }
            catch (Exception err)
            {
                _logger.WriteDebug("Apply specified EULA culture error: " + err.ToString());
            }
        }

        private void RunAllModules(ICancelProvider cancelProvider)
        {
            // Integer division with one spare share reserved for packing. For example, 3 modules
            // give (100 - 2) / 4 = 24, so progress runs 2, 26, 50, 74, then jumps to 100. The
            // total 2 + n * floor(98 / (n + 1)) always stays below 100.
            int modulesProgressInterval =
                (100 - CommonProgressInitialValue) / (_modules.Count() + 1);

            CommonDataExtractionProgress = CommonProgressInitialValue;
            _logger.WriteLog("Data extracting started.");

            foreach(var module in _modules)
            {
                try
                {
                    _logger.WriteLog("Starting module: " + module.ModuleName);
                    CurrentActionName = module.ModuleName;
                    // Raised even when the value is unchanged, so listeners can pick up the new
                    // CurrentActionName for every module.
                    RaiseProgressChanged(CommonDataExtractionProgress);
                    module.LogFileBasePath = _mGsiEnvironment.TempPath;
                    module.StartDataExtraction(cancelProvider);
                    _logger.WriteLog("Module \"" + module.ModuleName + "\" execution completed.");
                    CommonDataExtractionProgress += modulesProgressInterval;

                    // Cancellation is checked only after a module returns normally. A module that
                    // throws is logged and recorded, and the loop moves on without a cancel check
                    // and without advancing progress.
                    if(cancelProvider != null && cancelProvider.IsCancelRequested)
                    {
                        _logger.WriteLog("Data collection canceled.");
                        return;
                    }
                } 
                catch(Exception exception)
                {
                    _logger.WriteError(exception.ToString());
                    _exceptions.Add(exception);
                }
            }
            _logger.WriteLog("Data extracting finished.");
        }

        /// <summary>
        /// Handlers run synchronously on the calling thread, and inside RunAllModules an exception
        /// thrown by a handler is recorded as a module failure.
        /// </summary>
        private void RaiseProgressChanged(int overallProgress)
        {
            WorkingProcessChanded?.Invoke(this, new DataExtractionProgressChangedEventArgs(overallProgress));
        }

        private void LoggingLoadedModules(IEnumerable<IModule> modules)
        {
            if(modules.Any())
            {
                _logger.WriteLog(string.Format("{0} application modules were loaded:", _modules.Count()));
                foreach(var module in modules)
                {
                    _logger.WriteLine("ModuleName: \"{0}\" Priority:{1}", module.ModuleName, module.Priority.ToString("G"));
                }
            }
            else
            {
                _logger.WriteLog("Application modules not loaded.");
            }
            _logger.WriteSeparator();
        }
    }
}
