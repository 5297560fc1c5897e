using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
    /// <summary>
    /// Сбор информации о сервисах и драйверах в системе
    /// </summary>
    [Export(typeof(Module))]
    public class SystemServicesAndDriversCollect : Module
    {
        private readonly IProcessRunUtils _processRunUtils;

        public SystemServicesAndDriversCollect(ILogger logger, IProcessRunUtils processRunUtils)
            : base(logger)
        {
            _processRunUtils = processRunUtils;
        }

        public override string ModuleName
        {
            get { return "System services and drivers"; }
        }

        public override string LogFileName
        {
            get { return "Services.txt"; }
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);

            _logger.WriteLog("Execute\u00A0system services and drivers\u00A0command");

            // In sc syntax the space after "state=" and "type=" is required; without it the
            // arguments are not recognised.
            var requestCommand = new CommandOutputRequestHelper(_logger, _processRunUtils, "sc", "query state= all type= all", null,
                                                                CommandOutputRequestHelper.OemEncoding, null, LogFilePath,
                                                                "Enumerates all services & drivers:");
            // The request has to run before its output can be appended; the two calls depend on
            // this order.
            requestCommand.MakeRequest();
            requestCommand.AppendOutputToFile();

            setProgressValue(100);
        }
    }
}
