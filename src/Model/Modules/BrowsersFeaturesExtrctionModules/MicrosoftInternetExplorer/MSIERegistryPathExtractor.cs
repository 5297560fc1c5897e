/*
 * Tells the registry extraction base which Internet Explorer keys to capture as images: Toolbar,
 * Explorer Bars and MenuExt under both HKLM and HKCU, and Extensions under HKLM only. Each key is
 * paired with the name its image is stored under, inside an Extensions (registry images) subfolder
 * of the Internet Explorer directory.
 */
using System.Collections.Generic;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.Modules.RegistryDataExtractionModules;
using SyviTec.Model.Modules.RegistryDataExtractionModules.ServiceStuctures;
using Microsoft.Win32;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MicrosoftInternetExplorer
{
    [IEF.Export(typeof(Module))]
    public class MSIERegistryPathExtractor : RegistryDataExtractionBase
    {
		public MSIERegistryPathExtractor(IWinRegistry winRegistry, ILogger logger)
			: base(logger, winRegistry)
		{
		    Priority = ModulePriority.Low;
		}

		protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
		{
			get
			{
				// A new list of seven entries is built on each read of this property.
				return
					new List<RegistryDataExtractionInfo>
						{
							new RegistryDataExtractionInfo("HKLM_IE_Toolbar", CommonMsIeConstants.HKLMMsIeBasePath + @"\Toolbar"),
							new RegistryDataExtractionInfo("HKCU_IE_Toolbar", CommonMsIeConstants.HKCUMsIeBasePath + @"\Toolbar"),
							new RegistryDataExtractionInfo("HKLM_IE_Explorer_Bars", CommonMsIeConstants.HKLMMsIeBasePath + @"\Explorer Bars"),
							new RegistryDataExtractionInfo("HKCU_IE_Explorer_Bars", CommonMsIeConstants.HKCUMsIeBasePath + @"\Explorer Bars"),
							new RegistryDataExtractionInfo("HKLM_IE_MenuExt", CommonMsIeConstants.HKLMMsIeBasePath +@"\MenuExt"),
							new RegistryDataExtractionInfo("HKCU_IE_MenuExt", CommonMsIeConstants.HKCUMsIeBasePath +@"\MenuExt"),
							new RegistryDataExtractionInfo("HKLM_IE_Extensions", CommonMsIeConstants.HKLMMsIeBasePath + @"\Extensions")
						};
			}
		}

    	protected override string BaseDirectory
    	{
			get { return @"Microsoft Internet Explorer\Extensions (registry images)"; }
    	}
    }
}
