/*
 * Lists the Security Center plug-ins registered under the vendor's Components\28\Plugins key. For
 * each one, it looks up the plug-in's entry under the Windows Uninstall key to report the
 * installed version. Each plug-in adds one line to the log file: its name, version and uninstall
 * string when the Uninstall entry exists. Otherwise it adds an ERROR line naming the plug-in and
 * its GUID.
 */
using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;
using SyviTec.Model.CommonUtilites.WinRegistry;

namespace SyviTec.Model.Modules
{
	[Export(typeof(Module))]
	// ReSharper disable once InconsistentNaming
	internal class SCPluginsCollector : Module
	{
		private IWinRegistry _winRegistry;

		private readonly string _kscPluginsRegistryKey = Microsoft.Win32.Registry.LocalMachine + @"\SOFTWARE\DaldarioLab\Components\28\Plugins";
		private readonly string _unistallerRegistryKey = Microsoft.Win32.Registry.LocalMachine + @"\SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";
		/// <summary>
		/// Placeholders in order: plug-in display name, DisplayVersion, UninstallString.
		/// </summary>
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
				var plugins = _winRegistry.GetSubKeys(_kscPluginsRegistryKey, Wow3264Redirection.WithRedirection).ToArray();
				decimal progressValue = 0;
				// E.g. 4 plug-ins give 25 each. The zero guard avoids a division by zero, in which
				// case the loop does not run at all.
				var progressChange = plugins.Length > 0 ? new decimal(100) / plugins.Length : 0;

				foreach (var plugin in plugins)
				{
					var pluginRegistryKey = _kscPluginsRegistryKey + "\\" + plugin;
					var pluginName = _winRegistry.GetValue(pluginRegistryKey, "DisplayName", string.Empty, Wow3264Redirection.WithRedirection);
					// Read through Microsoft.Win32.Registry directly, which returns null when the
					// key is missing and the given default when only the value is missing.
					var unistallString = (string) Microsoft.Win32.Registry.GetValue(pluginRegistryKey, "UninstallString", string.Empty);
					// Lower-casing first lets the lower-case markers match however the string is
					// capitalised. The text that After and Before cut out between "msiexec.exe /x"
					// and "/qb" is trimmed, then upper-cased below to name the Uninstall subkey.
					var unistallerPath = unistallString.ToLower().After("msiexec.exe /x").Before("/qb").Trim();
					var unistallerRegistryKey = _unistallerRegistryKey + "\\" + unistallerPath.ToUpper();

					_logger.WriteLog("For plugin \"{0}\" pluging registry key is \"{1}\"; unistall registry key is \"{2}\"", pluginName, pluginRegistryKey, unistallerRegistryKey);

					if (_winRegistry.KeyExists(unistallerRegistryKey, Wow3264Redirection.WithRedirection))
					{
						_logger.WriteLog("Founded registry key {0}", unistallerRegistryKey);

						var pluginVersion = (string) Microsoft.Win32.Registry.GetValue(unistallerRegistryKey, "DisplayVersion", string.Empty);
						File.AppendAllText(LogFilePath, string.Format(_logLineFormat, pluginName, pluginVersion, unistallString));
					}
					else
					{
						File.AppendAllText(LogFilePath, $"ERROR: For plugin {pluginName} with GUID: {plugin} was not found unistall Windows registry key \"{unistallerRegistryKey}\"." + Environment.NewLine);
					}

					// Progress advances for every plug-in, whether or not its Uninstall entry was
					// found.
					setProgressValue(Convert.ToInt32(progressValue += progressChange));
				}
			}

			_logger.WriteLog("Getting information about Daldario Security Center plug-ins is complete.");
		}

		public override string LogFileName => $"SC_Plugin_Versions__{Environment.MachineName}.txt";

		public override string ModuleName => "Getting information about versions of plug-ins of Daldario Security Center";

		/// <summary>
		/// Overrides the base directory name taken from Module.
		/// </summary>
		protected override string BaseDirectory => "KSC plugins versions";
	}
}
