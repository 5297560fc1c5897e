/*
 * Captures the current user's Internet Explorer SearchScopes registry key as one registry image
 * named "SearchScopes", stored in a Search Scopes subfolder of the Internet Explorer directory.
 * RegistryDataExtractionBase does the work from this one-entry list.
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
    public class MSIESearchScopes : RegistryDataExtractionBase
    {
		public MSIESearchScopes(IWinRegistry winRegistry, ILogger logger)
			: base(logger, winRegistry)
		{
		    Priority = ModulePriority.Low;
		}

		protected override List<RegistryDataExtractionInfo> RegistryExtractionItems
		{
			get
			{
				return
					new List<RegistryDataExtractionInfo>
						{
							new RegistryDataExtractionInfo("SearchScopes", Registry.CurrentUser + @"\Software\Microsoft\Internet Explorer\SearchScopes"),
						};
			}
		}

    	protected override string BaseDirectory
    	{
			get { return @"Microsoft Internet Explorer\Search Scopes"; }
    	}
    }
}
