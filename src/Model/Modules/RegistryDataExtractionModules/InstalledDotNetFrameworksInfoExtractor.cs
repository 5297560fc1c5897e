/*
 * Exports the .NET Framework setup key under HKLM SOFTWARE\Microsoft\NET Framework Setup\NDP to a
 * single .reg file through the export loop of RegistryDataExtractionBase.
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
    public class InstalledDotNetFrameworksInfoExtractor : RegistryDataExtractionBase
    {
        public InstalledDotNetFrameworksInfoExtractor(IWinRegistry winRegistry, ILogger logger) : base(logger, winRegistry) 
        { }
        protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
        {
            get
            {
                var result = new List<RegistryDataExtractionInfo>();

                // The first argument only names the output file, HCR_Net_Frameworks.reg; the
                // exported key comes from the path, HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\NET
                // Framework Setup\NDP\ with its trailing backslash.
                result.Add(new RegistryDataExtractionInfo("HCR_Net_Frameworks",
                    $@"{Registry.LocalMachine}\SOFTWARE\Microsoft\NET Framework Setup\NDP\"));

                return result;
            }
        }
        protected override string BaseDirectory
        {
            get { return "Registry"; }
        }
    }
}
