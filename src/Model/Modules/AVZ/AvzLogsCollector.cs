/*
 * Runs a bundled tool unpacked from an archive next to the executable, then copies the zip files
 * it leaves in its LOG folder into this module's log folder. ExtractData drives the run.
 * TryExtractAvzWithWaiting first waits for the archive, unpacks it into the DLL cache path and
 * confirms the executable exists. Only then is the process started with a spool log path and temp
 * folder built by AvzCommandLineParameters, and waited on with no time limit. The finally block
 * disposes the process and deletes the temp folder whether or not extraction succeeded.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AVZ
{
    [IEF.Export(typeof(Module))]
    class AvzLogsCollector : Module
    {
        public AvzLogsCollector(ILogger logger, IMgsiEnvironment mgsiEnvironment, IOldGsiHelper oldGsiHelper)
            : base(logger)
        {
            _mgsiEnvironment = mgsiEnvironment;
            _oldGsiHelper = oldGsiHelper;
            Priority = ModulePriority.High;
        }

        public override string ModuleName
        {
            get { return "Executing AVZ"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            var process = new Process();
            var processStarted = false;
            var tempFolder = Path.GetFullPath(Path.Combine(LogFileBasePath, "AvzTemp"));
            try
            {
                string avzExtractPath;
                // When extraction fails, the method returns without an exception and without
                // reporting any progress; the helper has already logged the error.
                if (TryExtractAvzWithWaiting(out avzExtractPath))
                {
                    setProgressValue(2);
                    var avzExecutable = Path.GetFullPath(Path.Combine(avzExtractPath, AvzExecutableFileName));
                    var avzLogOutputFolder = Path.GetFullPath(Path.Combine(avzExtractPath, "LOG"));

                    // The spool log is written straight into LogFileBasePath, while the temp
                    // folder is the one the finally block removes afterwards.
                    var avzCommanLine = new AvzCommandLineParameters
                    {
                        SpoolLog = Path.GetFullPath(Path.Combine(LogFileBasePath, AvzLogFileName)),
                        TempFolder = tempFolder,
                    };
                    var arguments = avzCommanLine.GetArgumentsLine();

                    setProgressValue(5);

                    process.StartInfo = new ProcessStartInfo
                    {
                        FileName = avzExecutable,
                        Arguments = arguments
                    };

                    process.Start();
                    // Set only after Start returns, so the finally block never queries HasExited
                    // on a process that was never launched.
                    processStarted = true;
                    process.WaitForExit();
                    _logger.WriteLog(@"File ""{0}"" executed with arguments ""{1}"".", avzExecutable, arguments);
                    setProgressValue(90);
                    // File.Copy is called without overwrite, so a zip with the same name already
                    // in LogFileBasePath makes it throw; Directory.GetFiles throws if the LOG
                    // folder is absent.
                    Directory.GetFiles(avzLogOutputFolder, "*.zip")
                        .ToList()
                        .ForEach(curFile => File.Copy(curFile, Path.GetFullPath(Path.Combine(LogFileBasePath, Path.GetFileName(curFile)))));
                    setProgressValue(100);
                }
            }
            finally
            {
                // Kills the process if it was started but is still running when the block is left,
                // for example when an exception escapes during the wait.
                if (processStarted && !process.HasExited)
                {
                    process.Kill();
                }
                process.Dispose();

                if (Directory.Exists(tempFolder))
                {
                    Directory.Delete(tempFolder, recursive: true);
                }
            }
        }

        private bool TryExtractAvzWithWaiting(out string avzExtractPath)
        {
            // Stays empty on every false return; callers use the path only after a true result.
            avzExtractPath = string.Empty;
            var avzZipPath = Path.GetFullPath(Path.Combine(_mgsiEnvironment.CurrentExecutableAssemblyPath, AvzArchiveName));

            // Waits on the File.Exists check with a 30-minute limit; a false result logs an error
            // and skips unpacking.
            if (Executor.SpinWait(() => File.Exists(avzZipPath), WaitForAvzArhiveTimeout, _logger))
            {
                avzExtractPath = Path.GetFullPath(Path.Combine(_mgsiEnvironment.DllCachePath, "avz"));
                _oldGsiHelper.UnPack7zArchive(avzZipPath, avzExtractPath);
                var avzExecutablePath = Path.Combine(avzExtractPath, AvzExecutableFileName);

                // This existence check decides success, so an unpack that leaves no executable
                // returns false even if UnPack7zArchive did not throw.
                if (File.Exists(avzExecutablePath))
                {
                    _logger.WriteLog(@"AVZ extracted at path ""{0}""", avzExecutablePath);
                    return true;
                }

                _logger.WriteError(@"File ""{0}"" was not extracted", avzExecutablePath);
                return false;
            }
            else
            {
                _logger.WriteError(@"Avz archive was not appeared");
                return false;
            }
        }

        private const string AvzArchiveName = "avz.7z";
        private const string AvzExecutableFileName = "avz.exe";
        private const string AvzLogFileName = "avz.log";

        private readonly IMgsiEnvironment _mgsiEnvironment;
        private readonly IOldGsiHelper _oldGsiHelper;

        private static readonly TimeSpan WaitForAvzArhiveTimeout = TimeSpan.FromMinutes(30);
    }
}
