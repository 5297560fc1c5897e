/*
 * Exports the vendor's own registry keys from HKLM and HKCU, both with and without Wow6432Node and
 * under two spellings of the vendor name, giving eight .reg files through
 * RegistryDataExtractionBase. Each export failure is only logged, so a key that cannot be exported
 * does not stop the rest.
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
    class ProductRegistryPathExtraction : RegistryDataExtractionBase
    {
        public ProductRegistryPathExtraction(IWinRegistry winRegistry, ILogger logger) : base(logger, winRegistry)
        { }

        protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
        {
            get
            {
                // Eight items give a progress step of floor(100 / 8) = 12, so progress reads 0,
                // 12, 24 and so on up to 84 before the last export, then 100.
                var result = new List<RegistryDataExtractionInfo>();

                // Export names pair with paths one to one. The names with an underscore between
                // the two words go with the paths that contain a space; keep all names distinct,
                // or two exports would write the same .reg file.
                result.Add(new RegistryDataExtractionInfo("HKLM_Software_DaldarioLab",
                    $@"{Registry.LocalMachine}\Software\DaldarioLab\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_Wow6432Node_DaldarioLab",
                    $@"{Registry.LocalMachine}\Software\Wow6432Node\DaldarioLab\"));

                result.Add(new RegistryDataExtractionInfo("HKCU_Software_DaldarioLab",
                    $@"{Registry.CurrentUser}\Software\DaldarioLab\"));

                result.Add(new RegistryDataExtractionInfo("HKCU_Software_Wow6432Node_DaldarioLab",
                    $@"{Registry.CurrentUser}\Software\Wow6432Node\DaldarioLab\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_Daldario_Lab",
                    $@"{Registry.LocalMachine}\Software\Daldario Lab\"));

                result.Add(new RegistryDataExtractionInfo("HKLM_Software_Wow6432Node_Daldario_Lab",
                    $@"{Registry.LocalMachine}\Software\Wow6432Node\Daldario Lab\"));

                result.Add(new RegistryDataExtractionInfo("HKCU_Software_Daldario_Lab",
                    $@"{Registry.CurrentUser}\Software\Daldario Lab\"));

                result.Add(new RegistryDataExtractionInfo("HKCU_Software_Wow6432Node_Daldario_Lab",
                    $@"{Registry.CurrentUser}\Software\Wow6432Node\Daldario Lab\"));

                return result;
            }
        }
        protected override string BaseDirectory
        {
            get { return "Registry"; }
        }
    }
}
