using System;
using System.Collections.Generic;
using System.Linq;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
    [Export(typeof(Module))]
    internal class WindowsHotfixInstalledColector : Module
    {
        private readonly IPowerShellExecutor _psExecutor;
        private readonly ITextFileWriter _textFileWriter;

        public WindowsHotfixInstalledColector(IPowerShellExecutor psExecutor, ITextFileWriter textFileWriter, ILogger logger)
            : base(logger)
        {
            _psExecutor = psExecutor;
            _textFileWriter = textFileWriter;
        }

        public override string ModuleName
        {
            get { return "Get installed Windows Hotfixes"; }
        }

        public override string LogFileName
        {
            get { return "windowshotfixes.txt"; }
        }

        protected override string BaseDirectory
        {
            get { return "WindowsUpdateLog"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            var result = new List<string>();
            // Empty lines are dropped and the rest trimmed, so the count in the header counts only
            // hotfix IDs, sorted by HotfixId.
            var scriprResult = _psExecutor.ExecutePsScriptGetPsScriptResult("Get-HotFix | Sort-Object -Property HotfixId | Format-Wide -Property HotfixId -Column 1| Out-String -Stream").Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim()).ToList();
            // After the script no finer steps remain; the value stays at 85 because no later call
            // is made here.
            setProgressValue(85);
            // The header line comes first and gives the count, e.g. "Hotfix(s): 3 Hotfix(s)
            // Installed." for three IDs.
            result.Add(string.Format("Hotfix(s): {0} Hotfix(s) Installed.", scriprResult.Count));

            result.AddRange(scriprResult);

            _textFileWriter.WriteTextLinesToFile(LogFilePath, result);
        }
    }
}
