/*
 * Module that runs the report command with the "Scan_My_Computer" pattern and saves the result as
 * ScanReport_<product>.txt.
 */
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    [IEF.Export(typeof(CommonInterfaces.Module))]
    public class ScanMyComputerReport : AvpComReportComandeExecutor
    {
        public ScanMyComputerReport(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) 
            : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        protected override string CommandPattern => "Scan_My_Computer";

        protected override string LogFilePathPattern => "ScanReport";

        public override string ModuleName => "Get the \"Scan My Computer\" task report";
    }
}
