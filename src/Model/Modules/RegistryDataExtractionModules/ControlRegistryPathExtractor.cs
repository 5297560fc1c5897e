/*
 * Exports the HKLM System\CurrentControlSet\Control key to
 * HKLM_System_CurrentControlSet_Control.reg in the module's log folder, using the export loop of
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
    class ControlRegistryPathExtractor : RegistryDataExtractionBase
    {
        public ControlRegistryPathExtractor(IWinRegistry winRegistry, ILogger logger) : base(logger, winRegistry) 
        { }

        protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
        {
            get
            {
                var result = new List<RegistryDataExtractionInfo>();

                // Registry.LocalMachine formats as its key name, so the path becomes
                // HKEY_LOCAL_MACHINE\System\CurrentControlSet\Control; the getter builds a new
                // list on each read, and the base class reads it twice.
                result.Add(new RegistryDataExtractionInfo("HKLM_System_CurrentControlSet_Control",
                    $@"{Registry.LocalMachine}\System\CurrentControlSet\Control"));

                return result;
            }
        }
        protected override string BaseDirectory
        {
            get { return "Registry"; }
        }
    }
}
