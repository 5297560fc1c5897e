/*
 * Writes the antivirus and firewall products registered with Windows Security Center into a UTF-8
 * text log, using PowerShell WMI queries. ExtractData first asks for the OS product type and, on
 * server editions, stops with only a log message. Otherwise it appends, in order, a header, the
 * antivirus query output, a separator, a second header and the firewall query output. Every write
 * appends to LogFilePath through the same encoding.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.WscRegistration
{
    [IEF.Export(typeof(Module))]
    class WscRegistrationInfoCollector : Module
    {
        public WscRegistrationInfoCollector(IPowerShellExecutor psExcecutor, ILogger logger)
            : base(logger)
        {
            _psExecutor = psExcecutor;
        }

        public override string ModuleName
        {
            get { return "Get Windows Security Center registered products information"; }
        }

        public override string LogFileName
        {
            get { return "Windows_Security_Center_Info.txt"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);
            if (IsWinServer())
            {
                _logger.WriteLog("Windows Server edition detected. WSC registration Information is not available.");
                setProgressValue(100);
                return;
            }

            setProgressValue(40);
            AddLineToReport("Virus protection status: " + "\r\n\r\n");
            PutPsQueryResultToLogFile(_antivirusStatusQuery);

            setProgressValue(70);

            AddLineToReport(_logSeparator);
            AddLineToReport("Firewall status: " + "\r\n\r\n");
            PutPsQueryResultToLogFile(_firewallStatusQuery);

            setProgressValue(100);
        }

        private bool IsWinServer()
        {
            // Win32_OperatingSystem.ProductType is 1 for workstations, 2 for domain controllers
            // and 3 for servers, so any value above 1 counts as a server.
            var productTypeText = RunPowerShellScriptForStringResult("(Get-CimInstance -ClassName Win32_OperatingSystem).ProductType")?.Trim();
            int productType = 0;
            // A null or non-numeric result, for example when PowerShell returns nothing, is
            // treated as a workstation, and the queries run.
            if (Int32.TryParse(productTypeText, out productType))
                return (productType > 1);

            return false;
        }

        /// <summary>
        /// Used for both queries; an empty result writes a placeholder so each section is never
        /// blank.
        /// </summary>
        private void PutPsQueryResultToLogFile(string script)
        {
            // Null and empty results both take the placeholder path.
            var queryResult = RunPowerShellScriptForStringResult(script);

            if (string.IsNullOrEmpty(queryResult))
            {
                AddLineToReport("<no data>");
                return;
            }
            File.AppendAllText(LogFilePath, queryResult, _fileEncoding);
        }

        private string RunPowerShellScriptForStringResult(string script)
        {
            // Out-String turns the pipeline output into one string, which is why only the first
            // result is taken.
            var resultsList = _psExecutor.ExecutePsScriptGetPsScriptResult(script + " | Out-String");
            return resultsList?.FirstOrDefault();
        }

        private void AddLineToReport(string value)
        {
            File.AppendAllText(LogFilePath, value, _fileEncoding);
        }

        /// <summary>
        /// {0} takes the WMI class name; the doubled backslash is a C# escape, so PowerShell sees
        /// root\SecurityCenter2.
        /// </summary>
        private const string _wmiQueryFormat = "Get-WmiObject -Namespace \"root\\SecurityCenter2\" -Query 'select * from {0}'";

        private readonly IPowerShellExecutor _psExecutor;
        private readonly Encoding _fileEncoding = Encoding.UTF8;
        /// <summary>
        /// 100 dashes followed by CRLF, written between the two sections.
        /// </summary>
        private readonly string _logSeparator = new string('-', 100) + "\r\n";
        private readonly string _firewallStatusQuery = string.Format(_wmiQueryFormat, "FirewallProduct");
        private readonly string _antivirusStatusQuery = string.Format(_wmiQueryFormat, "AntivirusProduct");
    }
}
