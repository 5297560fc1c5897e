using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.Modules.ProductsInfoCollector.ServiceStuctures;
using SyviTec.Properties;

namespace SyviTec.Model.Modules.ProductsInfoCollector
{
    [Export(typeof(Module))]
    public class ProductInfoCollector : Module
    {
        private readonly string _logSeparator;

        private readonly IWinRegistry _winRegistry;
        /// <summary>
        /// Both hives and both the plain and "protected" branches are searched; the trailing
        /// backslash is relied on when subkey names are joined on directly.
        /// </summary>
        private readonly List<string> _registryKeys = new List<string>
        {
            Registry.LocalMachine + @"\Software\DaldarioLab\",
            Registry.CurrentUser + @"\Software\DaldarioLab\",
            Registry.LocalMachine + @"\Software\DaldarioLab\protected\",
            Registry.CurrentUser + @"\Software\DaldarioLab\protected\",
        };

        protected override void ExtractData(Action<int> setProgressValue)
        {
            _logger.WriteLog("Products info collector start.");
            IEnumerable<string> enumerateAllKeys = GetEnvironmentKeysForAllProducts();
            // Materialised once because the list is logged, counted and iterated.
            var productKeysList = enumerateAllKeys.ToList();

            _logger.WriteLog("Environment registry keys:");
            productKeysList.ForEach(key => _logger.WriteLine(key, "Environment key"));
            _logger.WriteSeparator();

            decimal currentProgress = 0;

            if (productKeysList.Any())
            {
                // Only reached with at least one key, so the division cannot be by zero.
                var oneNodeProgress = 100 / (decimal)productKeysList.Count();

                foreach (var productPath in productKeysList)
                {
                    _logger.WriteLog("Extracting data for product environment key \"{0}\"", productPath);
                    // Drops the trailing "\environment" to get the product key itself.
                    var productRegistryPath = productPath.BeforeLast("\\");
                    _logger.WriteLog("Product path: {0}", productRegistryPath);
                    var product = GetProductRegistryInfo(productRegistryPath);
                    File.AppendAllText(LogFilePath, product.ToString());
                    // A 100-dash line follows each product block so the entries are easy to tell
                    // apart.
                    File.AppendAllText(LogFilePath, _logSeparator);
                    setProgressValue(Convert.ToInt32(currentProgress += oneNodeProgress));
                }
            }

            _logger.WriteLog("Execution of ProductInfoCollector is complete.");
        }

        public ProductInfoCollector(IWinRegistry winRegistry, ILogger logger)
            : base(logger)
        {
            _logSeparator = new String('-', 100) + "\r\n";
            _winRegistry = winRegistry;
        }

        public override string LogFileName
        {
            get { return $@"KL_Version_Hotfix_{Environment.MachineName}.txt"; }
        }

        public override string ModuleName
        {
            get { return "Collecting versions of hotfixes of Daldario Lab products"; }
        }

        /// <summary>
        /// Получить все данные (подключи Environment) по продуктам установленным на машине
        /// </summary>
        private IEnumerable<string> GetEnvironmentKeysForAllProducts()
        {
            var productMasks = new List<string>();
            foreach (string registryKey in _registryKeys)
            {
                if (_winRegistry.KeyExists(registryKey))
                {
                    IEnumerable<string> productList = _winRegistry.GetSubKeys(registryKey);
                    foreach (string productPart in productList)
                    {
                        // Only products that have an environment subkey are collected; others
                        // under the same branch are skipped.
                        string fullProductPath = registryKey + productPart + @"\environment";
                        if (_winRegistry.KeyExists(fullProductPath))
                            productMasks.Add(fullProductPath);
                    }
                }
            }
            return productMasks;
        }

        /// <summary>
        /// Извлечь данные из регистра по продукту
        /// </summary>
        private ProductRegistryInfo GetProductRegistryInfo(string productRegistryPath)
        {
            ProductRegistryInfo product = new ProductRegistryInfo();

            string environmentPath = productRegistryPath + @"\environment";
            string dataPath = productRegistryPath + @"\Data";

            if (_winRegistry.KeyExists(environmentPath))
            {
                // Registry.GetValue returns null when the key is missing and the default when only
                // the value is missing; the key was checked just above.
                product.ProductName = (string) Registry.GetValue(environmentPath, "ProductName", string.Empty);
                product.ProductVersion = (string) Registry.GetValue(environmentPath, "ProductVersion", string.Empty);
                product.ProductStatus = (string) Registry.GetValue(environmentPath, "ProductStatus", string.Empty);
                product.Localization = (string) Registry.GetValue(environmentPath, "Localization", string.Empty);
                product.ProductHotfix = (string) Registry.GetValue(environmentPath, "ProductHotfix", string.Empty);
            }

            // A hotfix missing from environment, or empty there, is looked up in the product's
            // Data subkey instead.
            if (string.IsNullOrEmpty(product.ProductHotfix))
            {
                if (_winRegistry.KeyExists(dataPath))
                {
                    product.ProductHotfix = (string) Registry.GetValue(dataPath, "ProductHotfix", string.Empty);
                }
            }

            return product;
        }
    }
}
