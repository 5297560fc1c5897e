/*
 * Runs external programs and returns their output as text, as file contents or as bytes, or saves
 * it to a file. Processes can also be started and awaited with a timeout.
 */
using System;
using System.Diagnostics;
using System.Text;
using SyviTec.Annotations;

namespace SyviTec.Model.CommonUtilites
{
	public interface IProcessRunUtils
	{
		/// <summary>
		/// NotNull marks outputEncoding as required by callers.
		/// </summary>
		string GetProgramOutput(ProcessStartSettings processStartSettings, [NotNull] Encoding outputEncoding);

		string GetProgramOutputFileContent(ProcessStartSettings processStartSettings, string tempOutputFile, Encoding outputEncoding);

		byte[] GetProgramOutputFileBinaryContent(ProcessStartSettings processStartSettings, string tempOutputFile);

		void SaveProgramOutputFile(ProcessStartSettings processStartSettings, string outputFile, string resultFile = null);

		void StartProcessAndWaitForExit(string programPath, string arguments, TimeSpan waitTimeout);

		bool StartProcessAndWaitForExit(ProcessStartInfo processStartInfo, Func<bool> cancelWaitProvider, TimeSpan timeLimit);
	}
}
