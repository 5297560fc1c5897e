/*
 * Exports HKLM System\CurrentControlSet\Services, the per-service configuration key, to
 * HKLM_System_CurrentControlSet_Services.reg in the module's log folder via
 * RegistryDataExtractionBase.
 */
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.Modules.RegistryDataExtractionModules.ServiceStuctures;
using Microsoft.Win32;
using System.Collections.Generic;

namespace SyviTec.Model.Modules.RegistryDataExtractionModules
{
    [Export(typeof(Module))]
    class ServicesRegistryPathExtractor : RegistryDataExtractionBase
    {
        public ServicesRegistryPathExtractor(IWinRegistry winRegistry, ILogger logger) : base(logger, winRegistry) 
        { }
        protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
        {
            get
            {
                var result = new List<RegistryDataExtractionInfo>();

                // With one item, the base class reports 0 before the export and 100 after; a
                // failed export is logged and still ends at 100.
                result.Add(new RegistryDataExtractionInfo("HKLM_System_CurrentControlSet_Services",
                    $@"{Registry.LocalMachine}\System\CurrentControlSet\Services\"));

                return result;
            }
        }
        protected override string BaseDirectory
        {
            get { return "Registry"; }
        }
    }
}
