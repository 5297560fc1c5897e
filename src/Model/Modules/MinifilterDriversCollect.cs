/*
 * Collects the filter manager's view of the system by running fltmc three times: for filters, for
 * instances and for volumes. Each request carries a caption that introduces its section and reads
 * output in the OEM code page. The shared helper runs the requests, writes them to
 * Filter_manager.txt and receives the progress callback. ExtractData then reports 100.
 */
using SyviTec.IEF;
using System;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
	[Export(typeof (Module))]
	public class MinifilterDriversCollect : Module
	{
		private readonly IProcessRunUtils _processRunUtils;

		public MinifilterDriversCollect(ILogger logger, IProcessRunUtils processRunUtils) : base(logger)
		{
			_processRunUtils = processRunUtils;
		}

		public override string ModuleName => "Minifilter drivers";

		public override string LogFileName => "Filter_manager.txt";

		protected override void ExtractData(Action<int> setProgressValue)
		{
			setProgressValue(0);
			_logger.WriteLog("Execute\u00A0minifilter drivers\u00A0commands");

			var commandsExecutors = new[]
			{
				new CommandOutputRequestHelper(_logger, _processRunUtils, "fltmc", "filters", null, CommandOutputRequestHelper.OemEncoding, null, null, "Lists the Filters currently registered in the system:"),
				new CommandOutputRequestHelper(_logger, _processRunUtils, "fltmc", "instances", null, CommandOutputRequestHelper.OemEncoding, null, null, "Lists the Instances for a Filter or Volume currently registered in the system:"),
				new CommandOutputRequestHelper(_logger, _processRunUtils, "fltmc", "volumes", null, CommandOutputRequestHelper.OemEncoding, null, null, "Lists all volumes / RDRs in the system:")
			};

			// Progress between 0 and 100 is left to the helper.
			CommandOutputRequestHelper.ExtractByRequestsToFile(commandsExecutors, LogFilePath, setProgressValue);
			setProgressValue(100);
		}
	}
}
