/*
 * Base for modules that run the executable's "report" command with a subclass-defined pattern. The
 * command writes its report to a per-product text file named from LogFilePathPattern, and
 * SaveProgramOutputFile is given that path.
 */
using System;
using System.IO;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    public abstract class AvpComReportComandeExecutor : AvpComDataExtractor
    {
        protected abstract string CommandPattern { get; }
        protected abstract string LogFilePathPattern { get; }

        public AvpComReportComandeExecutor(ILogger logger,
            IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        /// <summary>
        /// Report commands are allowed 10 minutes, compared with the 60-second default used
        /// elsewhere.
        /// </summary>
        private static readonly TimeSpan AvpComExecutionTimeout = TimeSpan.FromMinutes(10);

        protected override string BaseDirectory => "Avp Task Report";

        protected string OutputFilePath(string productName)
        {
            // A LogFilePathPattern of "ScanReport" with product "X" yields
            // LogFileBasePath\ScanReport_X.txt.
            return Path.Combine(LogFileBasePath, LogFilePathPattern + "_" + productName + ".txt");
        }

        protected override void ExecuteAvpCommand(string avpComFileName, string productName)
        {
            var outputFilePath = OutputFilePath(productName);
            // The output path is quoted after /RA: so that paths containing spaces stay a single
            // argument.
            var forReportAvpParam = $"report {CommandPattern} /RA:\"{outputFilePath}\"";

            var processStartSettings = new ProcessStartSettings(avpComFileName, forReportAvpParam, CommonConstants.LocalTempPath, AvpComExecutionTimeout);

            _processRunUtils.SaveProgramOutputFile(processStartSettings, outputFilePath);

        }
    }
}
