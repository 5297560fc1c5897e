/*
 * Runs the older system-information collector as a critical-priority module. ExtractData reports
 * 0, hands the whole job to the injected helper along with the module's base log folder, and
 * reports 100 once the helper returns.
 */
using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.GSI_Old
{
	[Export(typeof(Module))]
	internal class OldGsiWrapper : Module
	{
		private readonly IOldGsiHelper _oldGsiHelper;

		public OldGsiWrapper(ILogger logger, IOldGsiHelper oldGsiHelper) : base(logger)
		{
			_oldGsiHelper = oldGsiHelper;
			Priority = ModulePriority.Critical;
		}

		protected override void ExtractData(Action<int> setProgressValue)
		{
			setProgressValue(0);
			CreateReport();
			setProgressValue(100);
		}

		public override string ModuleName => "Getting System Information";

		private void CreateReport()
		{
			// The lambda lets the helper read IsCancelRequested while it works, instead of getting
			// a value fixed at the moment of the call.
			_oldGsiHelper.CollectReport(LogFileBasePath, () => IsCancelRequested);
		}
	}
}
