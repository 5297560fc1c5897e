/*
 * Runs klnagchk.exe from the 64-bit and the 32-bit Program Files locations, when each is present,
 * and gathers every run's log into one file. A run that finds no existing result file writes
 * straight into it. A run that finds one writes to a temporary file, whose bytes are then appended
 * after a blank-line separator. A failing run is logged and does not stop the next one.
 */
using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using System.IO;
using System.Text;

namespace SyviTec.Model.Modules
{
	[Export(typeof (Module))]
	public class KlnagchkOutputCollect : Module
	{
		private readonly IProcessRunUtils _processRunUtils;

		public KlnagchkOutputCollect(ILogger logger, IProcessRunUtils processRunUtils) : base(logger)
		{
			_processRunUtils = processRunUtils;
		}

		public override string LogFileName => "klnagchk_" + CommonConstants.ComputerName + ".txt";

		public override string ModuleName => "Collecting output of \"klnagchk.exe\"";

		/// <summary>
		/// Appended to each Program Files root, so it must start with a backslash.
		/// </summary>
		private static readonly string KlnagchkPath = @"\Daldario Lab\NetworkAgent\klnagchk.exe";

		protected override void ExtractData(Action<int> setProgressValue)
		{
			var resultFile = LogFilePath;
			string[] klnagChkPaths = { CommonConstants.ProgramFiles + KlnagchkPath, CommonConstants.ProgramFilesX86 + KlnagchkPath };
			var progressValue = 0;
			// Integer division over the two candidate paths gives 50 per path, so progress reads
			// 0, 50, 100.
			var progressChange = 100 / klnagChkPaths.Length;
			// Two CRLF pairs, which leave a blank line between the outputs of successive runs.
			var logSeparator = Encoding.ASCII.GetBytes("\r\n\r\n");

			setProgressValue(progressValue);
			foreach (var klnagChkPath in klnagChkPaths)
			{
				if (File.Exists(klnagChkPath))
				{
					RunKlnagChckForLog(resultFile, logSeparator, klnagChkPath);
				}
				else
				{
					_logger.WriteLog("File \"" + klnagChkPath + "\" not exists. Skip output collecting.");
				}
				setProgressValue(progressValue += progressChange);
			}
			setProgressValue(100);
		}

		private void RunKlnagChckForLog(string logFilePath, byte[] logSeparator, string klnagCheckExePath)
		{
			var logFileExists = File.Exists(logFilePath);
			// If the result file already exists, writing to it directly would replace the earlier
			// output, so the run targets a fresh temporary file instead.
			var expectedLogFileName = logFileExists ? GenerateTempFileName() : logFilePath;
			var klnagCheckProcessArguments = FormatLogArgument(expectedLogFileName);
			// The run is given 60 seconds.
			var processStartSettings = new ProcessStartSettings(klnagCheckExePath, klnagCheckProcessArguments, string.Empty, TimeSpan.FromSeconds(60), false, false);
			try
			{
				if (logFileExists)
					RunProcessAndAppendDataToLogFile(processStartSettings, expectedLogFileName, logFilePath, logSeparator);
				else
					_processRunUtils.SaveProgramOutputFile(processStartSettings, expectedLogFileName, null);
			}
			catch (Exception exc)
			{
				// Errors from the run or from the append are logged here rather than thrown, so
				// ExtractData moves on to the next path.
				_logger.WriteError($"An exception occurred.\n{exc}");
			}
		}

		private void RunProcessAndAppendDataToLogFile(ProcessStartSettings processStartSettings, string expectedLogFile, string logFilePath, byte[] logSeparator)
		{
			var processLogFileContent = _processRunUtils.GetProgramOutputFileBinaryContent(processStartSettings, expectedLogFile);
			// When the run produced no bytes, nothing is appended, not even the separator.
			if (processLogFileContent == null || processLogFileContent.Length == 0)
			{
				_logger.WriteWarning("Collected empty output.");
				return;
			}
			using (var logFile = File.OpenWrite(logFilePath))
			{
				// OpenWrite positions the stream at the start of an existing file, so seeking to
				// its end makes the writes append instead of overwrite.
				logFile.Position = logFile.Seek(0, SeekOrigin.End);
				logFile.Write(logSeparator, 0, logSeparator.Length);
				logFile.Write(processLogFileContent, 0, processLogFileContent.Length);
			}
		}

		private static string GenerateTempFileName()
		{
			// A new GUID name avoids clashing with earlier temporary logs.
			return Path.Combine(CommonConstants.LocalTempPath, Guid.NewGuid() + ".log");
		}

		private string FormatLogArgument(string logFileName)
		{
			return "-logfile \"" + logFileName + "\"";
		}
	}
}
