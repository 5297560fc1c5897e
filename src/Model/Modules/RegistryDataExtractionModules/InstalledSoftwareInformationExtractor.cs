/*
 * Exports four registry keys that list installed software: Installer\Products under
 * HKEY_CLASSES_ROOT, plus the Uninstall keys of the native HKLM view, the Wow6432Node view and the
 * current user. Each key goes to its own .reg file via RegistryDataExtractionBase.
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
    class InstalledSoftwareInformationExtractor : RegistryDataExtractionBase
    {
        public InstalledSoftwareInformationExtractor(IWinRegistry winRegistry, ILogger logger) : base(logger, winRegistry) 
        { }
        protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
        {
            get
            {
                // With four items, the base class reports progress 0, 25, 50 and 75 before the
                // exports and 100 at the end; a failing key is logged, and the other keys are
                // still exported.
                var result = new List<RegistryDataExtractionInfo>();

                result.Add(new RegistryDataExtractionInfo("HCR_Installer_Products",
                    $@"{Registry.ClassesRoot}\Installer\Products\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_Wow6432Node_Uninstall",
                    $@"{Registry.LocalMachine}\SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_Uninstall",
                    $@"{Registry.LocalMachine}\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_CurrentUser_Uninstall",
                    $@"{Registry.CurrentUser}\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\"));

                return result;
            }
        }
        protected override string BaseDirectory
        {
            get { return "Registry"; }
        }
    }
}
