using System;
using System.IO;
using System.Text;

using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
    [Export(typeof(Module))]
    public class KlnagchkOutputCollect : Module
    {
        private static readonly string KlnagchkPath = @"\Kaspersky Lab\NetworkAgent\klnagchk.exe";

        private readonly IProcessRunUtils _processRunUtils;

        public KlnagchkOutputCollect(ILogger logger, IProcessRunUtils processRunUtils) : base(logger)
        {
            _processRunUtils = processRunUtils;
        }

        public override string LogFileName { get { return "klnagchk_" + CommonConstants.ComputerName + ".txt"; } }

        public override string ModuleName
        {
            get { return "Collecting output of \"klnagchk.exe\""; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            string logFilePath = LogFilePath;
            // Both the 64-bit and the 32-bit program folder are probed, so on a 64-bit system
            // either install location is found, and on a system where both exist each one's output
            // lands in the same log.
            string[] checkKlnagExePaths = new[] {CommonConstants.ProgramFiles + KlnagchkPath, CommonConstants.ProgramFilesX86 + KlnagchkPath};
            int currentProgressValue = 0;
            // Integer division: with two paths each one adds 50; the final call to 100 covers any
            // remainder if the array length does not divide 100.
            int oneProgramProcentage = 100/checkKlnagExePaths.Length;
            // Two CRLF pairs, written before each appended run so that separate outputs in the
            // same file stay visibly apart.
            var logSeparator = Encoding.ASCII.GetBytes("\r\n" + "\r\n");
            setProgressValue(currentProgressValue);
            foreach (var checkKlnagExePath in checkKlnagExePaths)
            {
                if (File.Exists(checkKlnagExePath))
                {
                    RunKlnagChckForLog(logFilePath, logSeparator, checkKlnagExePath);
                }
                else
                {
                    _logger.WriteLog("File \"" + checkKlnagExePath + "\" not exists. Skip output collecting.");
                }
                currentProgressValue += oneProgramProcentage;
                setProgressValue(currentProgressValue);
            }
            setProgressValue(100);
        }

        private void RunKlnagChckForLog(string logFilePath, byte[] logSeparator, string klnagCheckExePath)
        {
            bool logFileExists = File.Exists(logFilePath);
            // The first run writes straight into the log; a later run writes to a fresh temp file
            // whose bytes are then appended, so earlier output is never overwritten.
            string expectedLogFile = logFileExists ? GenerateTempFileName() : logFilePath;
            var logArgument = FormatLogArgument(expectedLogFile);
            // The tool gets 60 seconds per run.
            ProcessStartSettings processStartSettings = new ProcessStartSettings(klnagCheckExePath, logArgument, string.Empty, TimeSpan.FromSeconds(60));
            try
            {
                if (logFileExists)
                {
                    RunProcessAndAppendDataToLogFile(processStartSettings, expectedLogFile, logFilePath, logSeparator);
                    return;
                }
                _processRunUtils.SaveProgramOutputFile(processStartSettings, expectedLogFile);
            }
            catch (Exception e)
            {
                _logger.WriteError(String.Format("An exception occurred.\n{0}", e));
            }
        }

        private void RunProcessAndAppendDataToLogFile(ProcessStartSettings processStartSettings, string expectedLogFile,
                                                      string logFilePath, byte[] logSeparator)
        {
            var outputData = _processRunUtils.GetProgramOutputFileBinaryContent(processStartSettings, expectedLogFile);
            // Null or zero-length output appends nothing, not even the separator.
            if (outputData == null || outputData.Length == 0)
            {
                _logger.WriteWarning("Collected empty output.");
            }
            else
            {
                using (FileStream fs = File.OpenWrite(logFilePath))
                {
                    // OpenWrite does not truncate and starts at offset 0, so the stream is moved
                    // to the end before writing; otherwise existing content would be overwritten.
                    fs.Position = fs.Seek(0, SeekOrigin.End);
                    fs.Write(logSeparator, 0, logSeparator.Length);
                    fs.Write(outputData, 0, outputData.Length);
                }
            }
        }

        private static string GenerateTempFileName()
        {
            // A new GUID per call keeps parallel or repeated runs from sharing a temp file.
            return Path.Combine(CommonConstants.LocalTempPath, Guid.NewGuid() + ".log");
        }

        private string FormatLogArgument(string logFileName)
        {
            // The path is quoted because program and temp folders can contain spaces.
            return "-logfile \"" + logFileName + "\"";
        }
    }
}
