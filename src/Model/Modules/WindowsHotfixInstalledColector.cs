/*
 * Writes the IDs of installed Windows hotfixes to windowshotfixes.txt, one per line in ID order,
 * under a first line stating how many there are. The list comes from a PowerShell Get-HotFix
 * pipeline. Its lines are cleared of empties and trimmed before writing.
 */
using SyviTec.IEF;
using System;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
	[Export(typeof(Module))]
	// ReSharper disable once InconsistentNaming
	internal class WindowsHotfixInstalledColector : Module
	{
		private readonly IPowerShellExecutor _psExecutor;
		protected override string BaseDirectory => "WindowsUpdateLog";
		private readonly ITextFileWriter _textFileWriter;

		public WindowsHotfixInstalledColector(
			IPowerShellExecutor psExecutor, 
			ITextFileWriter textFileWriter,
			ILogger logger) : base(logger)
		{
			_psExecutor = psExecutor;
			_textFileWriter = textFileWriter;
		}

		public override string ModuleName => "Get installed Windows Hotfixes";

		public override string LogFileName => "windowshotfixes.txt";

		protected override void ExtractData(Action<int> setProgressValue)
		{
			// Format-Wide with one column, together with Out-String -Stream, yields one text line
			// per hotfix ID, plus blank lines that the filter drops.
			var windowsHotfixInfo = _psExecutor.ExecutePsScriptGetPsScriptResult("Get-HotFix | Sort-Object -Property HotfixId | Format-Wide -Property HotfixId -Column 1| Out-String -Stream")
				.Where(s => !string.IsNullOrEmpty(s))
				.Select(s => s.Trim())
				.ToList();

			setProgressValue(85);
			// The count is taken before the header is inserted, so it equals the number of kept
			// lines. E.g. 3 lines give "Hotfix(s): 3 Hotfix(s) Installed.".
			windowsHotfixInfo.Insert(0, string.Format("Hotfix(s): {0} Hotfix(s) Installed.", windowsHotfixInfo.Count));
			
			_textFileWriter.WriteTextLinesToFile(LogFilePath, windowsHotfixInfo);
		}
	}
}
