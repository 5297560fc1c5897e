using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec.Model.Modules
{
    [Export(typeof(Module))]
    class SCPluginsCollector : Module
    {
        private Model.CommonUtilites.WinRegistry.IWinRegistry _winRegistry;
        private readonly string _kscPluginsRegistryKey = Registry.LocalMachine + @"\SOFTWARE\DaldarioLab\Components\28\Plugins";

        private readonly string _unistallerRegistryKey = Registry.LocalMachine +
                                                         @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        private readonly string _logLineFormat = "{0} -> version: {1} unistall string: \"{2}\"" + Environment.NewLine;
        public SCPluginsCollector(IWinRegistry winRegistry, ILogger logger) : base(logger)
        {
            _winRegistry = winRegistry;
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            _logger.WriteLog("Security Center plugins info extracting started...");
            if (_winRegistry.KeyExists(_kscPluginsRegistryKey, Wow3264Redirection.WithRedirection))
            {
                var kscPluginsGuids = _winRegistry.GetSubKeys(_kscPluginsRegistryKey);
                // Turned into an array once so the count and the loop do not enumerate the
                // registry twice.
                var kscPluginsGuidsarray = kscPluginsGuids as string[] ?? kscPluginsGuids.ToArray();
                decimal currentProgress = 0;
                // With no subkeys the step is 0, which avoids a division by zero; with 3 plugins
                // each step is 33.33, so progress is 33, 67, 100.
                decimal oneNodeProgress = kscPluginsGuidsarray.Length > 0 ? 100 / (decimal)kscPluginsGuidsarray.Length : 0;

                foreach (var pluginGuid in kscPluginsGuidsarray)
                {
                    var pluginRegistryKey = _kscPluginsRegistryKey + "\\" + pluginGuid;
                    var pluginDisplayName = _winRegistry.GetValue(pluginRegistryKey, "DisplayName",
                                                                  Wow3264Redirection.WithRedirection);
                    // Unlike DisplayName, this read uses Registry.GetValue directly and returns
                    // null if the key is absent; the default only covers a missing value.
                    var unistallString = (string)Registry.GetValue(pluginRegistryKey, "UninstallString", String.Empty);
                    // The product GUID is the text between "msiexec.exe /x" and "/qb" in the
                    // lower-cased uninstall string, e.g. "msiexec.exe /x{abc} /qb" gives "{abc}".
                    var productGUID =
                        unistallString.ToLower().After("msiexec.exe /x")
                                      .Before("/qb")
                                      .Trim();
                    // Upper-cased again because the Uninstall subkey names are compared in that
                    // form.
                    var productUnistallRegistryKey = _unistallerRegistryKey + "\\" + productGUID.ToUpper();
                    _logger.WriteLog("For plugin \"{0}\" pluging registry key is \"{1}\"; unistall registry key is \"{2}\"",
                                     pluginDisplayName, pluginRegistryKey, productUnistallRegistryKey);

                    if (_winRegistry.KeyExists(productUnistallRegistryKey))
                    {
                        _logger.WriteLog("Founded registry key {0}", productUnistallRegistryKey);
                        var pluginVersion = (string)Registry.GetValue(productUnistallRegistryKey, "DisplayVersion", String.Empty);
                        // Each plugin appends one line; the file is never cleared here, so
                        // repeated runs add more lines.
                        File.AppendAllText(LogFilePath, String.Format(_logLineFormat, pluginDisplayName, pluginVersion, unistallString));
                    }
                    else
                    {
                        File.AppendAllText(LogFilePath,
                            String.Format(
                                "ERROR: For plugin {0} with GUID: {1} was not found unistall Windows registry key \"{2}\"." +
                                Environment.NewLine, pluginDisplayName, pluginGuid, productUnistallRegistryKey));
                    }

                    // The running sum is kept as a decimal and rounded only for display, so
                    // rounding errors do not pile up.
                    setProgressValue(Convert.ToInt32(currentProgress += oneNodeProgress));
                }
            }
            _logger.WriteLog("Getting information about Daldario Security Center plug-ins is complete.");
        }

        public override string LogFileName
        {
            get { return $@"SC_Plugin_Versions__{Environment.MachineName}.txt"; }
        }

        public override string ModuleName
        {
            get
            {
                return "Getting information about versions of plug-ins of Daldario Security Center";
            }
        }

        protected override string BaseDirectory
        {
            get { return "KSC plugins versions"; }
        }
    }
}
