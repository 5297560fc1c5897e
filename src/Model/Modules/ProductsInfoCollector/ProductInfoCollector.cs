/*
 * Reports the installed products found under the vendor's registry branches in HKLM and HKCU, and
 * under their protected subkeys. GetEnvironmentKeysForAllProducts finds every product subkey that
 * has an environment subkey. GetProductRegistryInfo reads that product's name, version, status,
 * localization and hotfix values. ExtractData appends each product's text block, followed by a
 * dashed separator, to the log file.
 */
using SyviTec.IEF;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.Modules.ProductsInfoCollector.ServiceStuctures;
using Microsoft.Win32;

namespace SyviTec.Model.Modules.ProductsInfoCollector
{
	[Export(typeof(Module))]
	public class ProductInfoCollector : Module
	{
		/// <summary>
		/// 100 dashes plus CRLF, written after every product block.
		/// </summary>
		private readonly string _logSeparator;
		private readonly IWinRegistry _winRegistry;
		/// <summary>
		/// The roots are searched in list order, so products appear grouped by root.
		/// </summary>
		private readonly List<string> _registryKeys;

		protected override void ExtractData(Action<int> setProgressValue)
		{
			_logger.WriteLog("Products info collector start.");

			var productsInfo = GetEnvironmentKeysForAllProducts().ToList();
			decimal progressValue = 0;
			// With no products, the log file is not written and progress is not reported.
			if (productsInfo.Any())
			{
				// E.g. 3 products give 33.33 each, and Convert.ToInt32 rounds the running totals
				// to 33, 67 and 100.
				var step = new decimal(100)/productsInfo.Count();
				foreach (var productInfo in productsInfo)
				{
					// AppendAllText creates the file on first use and adds to it afterwards, so
					// each product lands after the previous one.
					File.AppendAllText(LogFilePath, productInfo.ToString());
					File.AppendAllText(LogFilePath, _logSeparator);

					setProgressValue(Convert.ToInt32(progressValue += step));
				}
			}
			_logger.WriteLog("Execution of ProductInfoCollector is complete.");
		}

		public ProductInfoCollector(IWinRegistry winRegistry, ILogger logger) : base(logger)
		{
			_logSeparator = new string('-',100)+"\r\n";
			// Registry.LocalMachine and Registry.CurrentUser convert to their root names, giving
			// full paths such as HKEY_LOCAL_MACHINE\Software\DaldarioLab\. The trailing backslash
			// lets subkey names be appended directly.
			_registryKeys = new List<string>
			{
				Registry.LocalMachine+@"\Software\DaldarioLab\",
				Registry.CurrentUser+@"\Software\DaldarioLab\",
				Registry.LocalMachine+@"\Software\DaldarioLab\protected\",
				Registry.CurrentUser+@"\Software\DaldarioLab\protected\"
			};
			_winRegistry = winRegistry;
		}

		public override string LogFileName => $"KL_Version_Hotfix_{Environment.MachineName}.txt";

		public override string ModuleName => "Collecting versions of hotfixes of Daldario Lab products";

		private IEnumerable<ProductRegistryInfo> GetEnvironmentKeysForAllProducts()
		{
			_logger.WriteLog("Environment registry keys:");
			var result = new List<ProductRegistryInfo>();
			// Only the non-redirected view is queried. Adding entries here repeats the whole
			// search for another registry view.
			var registryRedirections = new[]
			{
				Wow3264Redirection.WithoutRedirection
			};
			foreach (var registryRedirection in registryRedirections)
			{
				foreach (var registryKey in _registryKeys)
				{
					// A root that does not exist is skipped rather than treated as an error.
					if (!_winRegistry.KeyExists(registryKey, registryRedirection))
					{
						continue;
					}
					var subkeys = _winRegistry.GetSubKeys(registryKey, registryRedirection);
					foreach (var subkey in subkeys)
					{
						// Because the root ends with a backslash, this yields a path such as
						// ...\DaldarioLab\<product>\environment.
						var productRegistryKey = registryKey + subkey + @"\environment";
						if (_winRegistry.KeyExists(productRegistryKey, registryRedirection))
						{
							_logger.WriteLine("Environment key: " + productRegistryKey);
							result.Add(GetProductRegistryInfo(registryKey + subkey, registryRedirection));
						}
					}
				}
			}
			_logger.WriteSeparator();

			return result;
		}

		private ProductRegistryInfo GetProductRegistryInfo(string productRegistryPath, Wow3264Redirection redirection)
		{
			var productRegistryInfo = new ProductRegistryInfo();
			var environmentPath = productRegistryPath + @"\environment";
			if (_winRegistry.KeyExists(environmentPath, redirection))
			{
				// Each missing value defaults to an empty string.
				productRegistryInfo.ProductName = (string)_winRegistry.GetValue(environmentPath, "ProductName", string.Empty, redirection);
				productRegistryInfo.ProductVersion = (string)_winRegistry.GetValue(environmentPath, "ProductVersion", string.Empty, redirection);
				productRegistryInfo.ProductStatus = (string)_winRegistry.GetValue(environmentPath, "ProductStatus", string.Empty, redirection);
				productRegistryInfo.Localization = (string)_winRegistry.GetValue(environmentPath, "Localization", string.Empty, redirection);
				productRegistryInfo.ProductHotfix = (string)_winRegistry.GetValue(environmentPath, "ProductHotfix", string.Empty, redirection);
			}
			// When the environment key has no hotfix value, the product's Data subkey is tried
			// instead.
			if (string.IsNullOrEmpty(productRegistryInfo.ProductHotfix))
			{
				var dataPath = productRegistryPath + @"\Data";
				if (_winRegistry.KeyExists(dataPath, redirection))
				{
					productRegistryInfo.ProductHotfix = (string)_winRegistry.GetValue(dataPath, "ProductHotfix", string.Empty, redirection);
				}
			}
			return productRegistryInfo;
		}
	}
}
