/*
 * Base for modules that export a list of registry keys to .reg files in LogFileBasePath.
 * Subclasses supply RegistryExtractionItems. ExtractData walks that list, reports progress before
 * each export and 100 at the end, and logs per-item failures without stopping.
 */
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.Modules.RegistryDataExtractionModules.ServiceStuctures;
using System;
using System.Collections.Generic;
using System.IO;

namespace SyviTec.Model.Modules.RegistryDataExtractionModules
{
	public abstract class RegistryDataExtractionBase : Module
	{
		public RegistryDataExtractionBase(ILogger logger, IWinRegistry winRegistry) : base(logger)
		{
			_winRegistry = winRegistry;
		}

		protected override void ExtractData(Action<int> setProgressValue)
		{
			// Integer step taken with floor; for example, 3 items give 33, so the last value
			// reported before the final 100 is 66.
			var progressIncrement = (int)Math.Floor(100.0 / this.RegistryExtractionItems.Count);
			var currentProgress = 0;

			foreach (var extractionItem in RegistryExtractionItems)
			{
				setProgressValue(currentProgress);
				currentProgress += progressIncrement;
				try
				{
					// The file name is ExportFileName plus ".reg", for example
					// HKLM_Software_Uninstall.reg.
					var path = Path.Combine(this.LogFileBasePath, extractionItem.ExportFileName + RegImageFileExtenstion);
					_winRegistry.Export(path, extractionItem.RegistryPath, Wow3264Redirection.WithRedirection);
				}
				catch (Exception ex)
				{
					// Only the message is logged, and the loop goes on with the next key.
					_logger.WriteError("{0}", ex.Message);
				}
			}
			setProgressValue(100);
		}

		protected abstract List<RegistryDataExtractionInfo> RegistryExtractionItems
		{
			get;
		}
		private readonly IWinRegistry _winRegistry;
		private const string RegImageFileExtenstion = ".reg";
	}
}
