/*
 * Module that runs the report command with the "Updater" pattern and saves the result as
 * UpdateReport_<product>.txt.
 */
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    [IEF.Export(typeof(CommonInterfaces.Module))]
    public class CheckProductUpdatesByAvp : AvpComReportComandeExecutor
    {
        public CheckProductUpdatesByAvp(ILogger logger, IProcessRunUtils processRunUtils
            , IFileSystemUtils fileSystemUtils) : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        protected override string CommandPattern => "Updater";

        protected override string LogFilePathPattern => "UpdateReport";

        public override string ModuleName => "Get\u00A0the\u00A0\"Updater\"\u00A0task\u00A0report";
    }
}
