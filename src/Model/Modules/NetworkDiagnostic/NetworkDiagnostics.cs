/*
 * Runs a fixed set of console commands for route tracing, IP configuration, route tables,
 * subinterfaces and filter state, and gathers their output under headers into one log file. It
 * first reads the system ANSI and OEM code pages and logs both. The OEM encoding is passed to
 * every command whose console output is read. The filter-state command instead writes a temp XML
 * file, which is read as its content. The requests are handed, with LogFilePath and the progress
 * callback, to CommandOutputRequestHelper.ExtractByRequestsToFile.
 */
using System;
using System.IO;
using System.Text;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi.Libs;

namespace SyviTec.Model.Modules.NetworkDiagnostic
{
    [Export(typeof(Module))]
    public class NetworkDiagnostics : Module
    {
        public NetworkDiagnostics(ILogger logger, IProcessRunUtils processRunUtils) : base(logger)
        {
            _processRunUtils = processRunUtils;
        }

        public override string ModuleName
        {
            get { return "Network diagnostics"; }
        }

        public override string LogFileName
        {
            get { return "Network_diagnostics.txt"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            _logger.WriteLog("Execute network diagnostics commands");
            // GetACP and GetOEMCP return the active code page numbers, which are converted to int
            // for Encoding.GetEncoding.
            var ansiEnc = Encoding.GetEncoding(Convert.ToInt32(Kernel32.GetACP()));
            _logger.WriteLog($@"ANSI code page: {ansiEnc.CodePage}, {ansiEnc.EncodingName}");
            // Console programs such as ipconfig and netsh write text in the OEM code page, so this
            // is the encoding given to the command requests.
            var oemEnc = Encoding.GetEncoding(Convert.ToInt32(Kernel32.GetOEMCP()));
            _logger.WriteLog($@"OEM code page: { oemEnc.CodePage}, { oemEnc.EncodingName }");
            // A GUID in the name keeps each run's export file distinct inside the shared temp
            // folder.
            var tempFile = Path.Combine(CommonConstants.LocalTempPath, "wfpstate_" + Guid.NewGuid() + ".xml");
            // The array order is the order of sections in the log. The last entry has no encoding
            // and names tempFile as contentFile, because netsh writes the filter state to that
            // file rather than to the console.
            var requests = new[]
            {
                new CommandOutputRequestHelper(_logger, _processRunUtils, "tracert", "activation-server.example",
                    header: "The tracert command to activation server result:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "tracert", Urls.DaldarioPublicUpdateSource,
                    header: "The tracert command to Daldario Public update source result:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "ipconfig", "/all", 
                    header: "The ipconfig /all command result:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "netsh", "interface ipv4 show route", 
                    header: "ipv4 route table:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "netsh", "interface ipv6 show route", 
                    header: "ipv6 route table:", encoding: oemEnc),

                new CommandOutputRequestHelper(_logger, _processRunUtils, "netsh", "interface ipv4 show subinterface", 
                    header: "ipv4 subinterface:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "netsh", "interface ipv6 show subinterface", 
                    header: "ipv6 subinterface:", encoding: oemEnc),
                new CommandOutputRequestHelper(_logger, _processRunUtils, "netsh", $@"wfp show state file = ""{tempFile}""", 
                    contentFile: tempFile, header: "wfp filters:"),
            };

            CommandOutputRequestHelper.ExtractByRequestsToFile(requests, LogFilePath, setProgressValue);
        }

        private readonly IProcessRunUtils _processRunUtils;
        private readonly int _commandExcecutionTimeout = Convert.ToInt32(TimeSpan.FromMinutes(1).TotalMilliseconds);
    }
}
