using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
    /// <summary>
    /// Сбор информации о minifilter-драйверах
    /// </summary>
    [Export(typeof(Module))]
    public class MinifilterDriversCollect : Module
    {
        private readonly IProcessRunUtils _processRunUtils;

        public MinifilterDriversCollect(ILogger logger, IProcessRunUtils processRunUtils)
            : base(logger)
        {
            _processRunUtils = processRunUtils;
        }

        public override string ModuleName
        {
            get { return "Minifilter drivers"; }
        }

        public override string LogFileName
        {
            get { return "Filter_manager.txt"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);

            _logger.WriteLog("Execute\u00A0minifilter drivers\u00A0commands");

            // The three fltmc queries run in this order and their output goes to one file, each
            // block under its caption; the tool output is decoded with the OEM code page.
            var commandInfos = new[]
                {
                    new CommandOutputRequestHelper(_logger, _processRunUtils, @"fltmc", @"filters", null, CommandOutputRequestHelper.OemEncoding, null, null,
                                                   "Lists the Filters currently registered in the system:"),
                    new CommandOutputRequestHelper(_logger, _processRunUtils, @"fltmc", "instances", null, CommandOutputRequestHelper.OemEncoding, null,
                                                   null, "Lists the Instances for a Filter or Volume currently registered in the system:"),
                    new CommandOutputRequestHelper(_logger, _processRunUtils, @"fltmc", "volumes", null, CommandOutputRequestHelper.OemEncoding, null, null,
                                                   "Lists all volumes / RDRs in the system:"),
                };

            // The helper writes every request into LogFilePath and reports progress on its own;
            // the explicit 100 afterwards makes sure the bar always ends full.
            CommandOutputRequestHelper.ExtractByRequestsToFile(commandInfos, LogFilePath, setProgressValue);

            setProgressValue(100);
        }
    }
}
