/*
 * Captures the list of all services and drivers, in every state, by running sc query once. The
 * output is read in the OEM code page and appended to Services.txt with a header, the command line
 * and any exception text.
 */
using SyviTec.IEF;
using System;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules
{
	[Export(typeof(Module))]
	public class SystemServicesAndDriversCollect : Module
	{
		private readonly IProcessRunUtils _processRunUtils;

		public SystemServicesAndDriversCollect(ILogger logger, IProcessRunUtils processRunUtils) : base(logger)
		{
			_processRunUtils = processRunUtils;
		}

		public override string ModuleName => "System services and drivers";

		public override string LogFileName => "Services.txt";

		protected override void ExtractData(Action<int> setProgressValue)
		{
			setProgressValue(0);
			_logger.WriteLog("Execute\u00A0system services and drivers\u00A0command");

			// sc expects a space after each "=" in options such as state= all. The caption becomes
			// the header written to the file.
			var commandExecutor = new CommandOutputRequestHelper(_logger, _processRunUtils, "sc", @"query state= all type= all", null, CommandOutputRequestHelper.OemEncoding, null, LogFilePath, "Enumerates all services & drivers:");
			// The request runs before AppendOutputToFile, so that there is output to write.
			commandExecutor.MakeRequest();
			commandExecutor.AppendOutputToFile(addHeader: true, addCommand: true, addException: true);
			setProgressValue(100);
		}
	}
}
