using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.GSI_Old
{
    [Export(typeof(Module))]
    class OldGsiWrapper : Module
    {
        private readonly IOldGsiHelper _oldGsiHelper;

        public OldGsiWrapper(ILogger logger, IOldGsiHelper oldGsiHelper)
            : base(logger)
        {
            _oldGsiHelper = oldGsiHelper;
            // Critical priority is set here so that this module is ranked apart from the ordinary
            // modules.
            Priority = ModulePriority.Critical;
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);
            CreateReport();
            setProgressValue(100);
        }

        public override string ModuleName
        {
            get { return "Getting System Information"; }
        }

        private void CreateReport()
        {
            // The cancellation state is handed over as a delegate so the helper can check it again
            // while it runs, not only once at the start.
            _oldGsiHelper.CollectReport(LogFileBasePath, () => IsCancelRequested);
        }
    }
}
