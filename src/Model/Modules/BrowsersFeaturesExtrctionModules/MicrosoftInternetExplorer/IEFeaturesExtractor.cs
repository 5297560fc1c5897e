/*
 * Collects Internet Explorer home-page settings and the difference between the IE registry
 * settings and built-in defaults. The home-page step reads "Start Page" and "Secondary Start
 * Pages" from the current user's Main key and appends them to the start-page file. The settings
 * step writes default .reg images from resources into DllCachePath and exports the live HKLM and
 * HKCU Internet Explorer trees beside them. It then stores each tree's difference from its
 * defaults as a text file under LogFileBasePath. Exceptions from either step propagate to the base
 * class, which collects them.
 */
using System;
using System.IO;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinRegistry;
using Microsoft.Win32;
using SyviTec.Properties;
using SyviTec.RegistryImages;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MicrosoftInternetExplorer
{
    [IEF.Export(typeof(Module))]
    class IEFeaturesExtractor : BrowserFeatureExtractionBase
    {
		public IEFeaturesExtractor(IWinRegistry winRegistry, IMgsiEnvironment gsiEnvironment, ILogger logger)
			: base(logger)
		{
			_winRegistry = winRegistry;

			HKLM_DefaultsPath = Path.Combine(gsiEnvironment.DllCachePath, "HKLM_IE_DEFAULTS.reg");
			HKLM_ObtainedPath = Path.Combine(gsiEnvironment.DllCachePath, "HKLM_IE_OBTAINED.reg");

			HKCU_DefaultsPath = Path.Combine(gsiEnvironment.DllCachePath, "HLCU_IE_DEFAULTS.reg");
			HKCU_ObtainedPath = Path.Combine(gsiEnvironment.DllCachePath, "HLCU_IE_OBTAINED.reg");

		    Priority = ModulePriority.Low;
		}

    	protected override void ExtractHomePage()
    	{
			GetPrimaryHomePage();
			GetSecondaryHomePages();
    	}

    	private void GetPrimaryHomePage()
    	{
    		var registryValueExists = _winRegistry.ValueExists(HKCU_IESettingsRegistryPath, StartPageRegistryValueName, Wow3264Redirection.WithRedirection);
    		if (registryValueExists)
    		{
				WriteTextToHomepageFile("Primary start page:");
    			var primaryStartPage = (string)_winRegistry.GetValue(HKCU_IESettingsRegistryPath, StartPageRegistryValueName, Wow3264Redirection.WithRedirection);
				// WriteIfTextIsNotEmpty already appends one newline, so this extra NewLine leaves
				// a blank line before the next section.
				WriteTextToHomepageFile(primaryStartPage + Environment.NewLine);
    		}
    	}

		private void GetSecondaryHomePages()
    	{
			var registryValueExists = _winRegistry.ValueExists(HKCU_IESettingsRegistryPath, SecondaryStartPagesRegistryValueName, Wow3264Redirection.WithRedirection);
			if (registryValueExists)
			{
				WriteTextToHomepageFile("Secondary start pages:");
    			// If the value has an unsupported type, this throws after the header line has been
    			// written, so the file can hold a header with no pages under it.
    			var secondaryStartPages = GetSeconaryHomePagesString();
				WriteTextToHomepageFile(secondaryStartPages);
			}
    	}

		private string GetSeconaryHomePagesString()
		{
			string secondaryStartPages;
			// A multi-string value becomes one page per line, e.g. {"a.com","b.com"} gives "a.com"
			// and "b.com" on separate lines. A plain string is used as it is. Any other kind
			// throws, and the base class records that exception.
			var valueType = _winRegistry.GetValueType(HKCU_IESettingsRegistryPath, SecondaryStartPagesRegistryValueName);
			switch (valueType)
			{
				case RegistryValueKind.MultiString:
					secondaryStartPages = string.Join(Environment.NewLine,
					                                (string[]) _winRegistry.GetValue(HKCU_IESettingsRegistryPath,
					                                                                SecondaryStartPagesRegistryValueName,
					                                                                Wow3264Redirection.WithRedirection));
					break;
				case RegistryValueKind.String:
					secondaryStartPages = (string)_winRegistry.GetValue(HKCU_IESettingsRegistryPath,
					                                                   SecondaryStartPagesRegistryValueName,
					                                                   Wow3264Redirection.WithRedirection);
					break;
				default:
					throw new Exception(string.Format("Invalid type of registry value  {0}: {1}", SecondaryStartPagesRegistryValueName, valueType));
			}
			return secondaryStartPages;
		}

		protected override void ExtactSearchOptions()
    	{
    	}

    	protected override void ExtractNonDefaultSettings()
    	{
			// This must run first, because TakeSettingsDifferent imports the defaults from these
			// cache paths.
			UnloadMsIeDefaultSettingsToCache();

    		// Each hive has its own try block, so an HKLM failure still lets HKCU be exported and
    		// compared. Each failure is logged; if both fail, only the HKCU exception is rethrown.
    		Exception lastException = null;

			try
			{
				_winRegistry.Export(HKLM_ObtainedPath, CommonMsIeConstants.HKLMMsIeBasePath, Wow3264Redirection.WithRedirection);
    			var hklmDifferenceFile = Path.Combine(LogFileBasePath, "MsIe_HKLM_SettingDifference.txt");

				TakeSettingsDifferent(HKLM_DefaultsPath, HKLM_ObtainedPath, hklmDifferenceFile);
			}
			catch (Exception ex)
			{
				_logger.WriteError("{0}", ex.Message);
				lastException = ex;
			}

			try
			{
				_winRegistry.Export(HKCU_ObtainedPath, CommonMsIeConstants.HKCUMsIeBasePath, Wow3264Redirection.WithRedirection);
    			var hkcuDifferenceFile = Path.Combine(LogFileBasePath, "MsIe_HKCU_SettingDifference.txt");

    			TakeSettingsDifferent(HKCU_DefaultsPath, HKCU_ObtainedPath, hkcuDifferenceFile);
			}
			catch (Exception ex)
			{
				_logger.WriteError("{0}", ex.Message);
				lastException = ex;
			}

			if (lastException != null)
			{
				throw lastException;
			}
    	}

    	protected override void ExtractInstalledExtensions()
    	{
    	}

    	protected override string BaseDirectory
    	{
			get { return "Microsoft Internet Explorer"; }
    	}

		private void UnloadMsIeDefaultSettingsToCache()
		{
			File.WriteAllText(HKLM_DefaultsPath, Resources.HKLM_IE_DEFAULTS);
			File.WriteAllText(HKCU_DefaultsPath, Resources.HLCU_IE_DEFAULTS);
		}
		
		private void TakeSettingsDifferent(string defaultSettingsFilePath, string obtainedSettingsFilePath, string differenceFilePath)
		{
			var obtainedSettings = RegistryTreeImage.Import(new RegistryTreeImageFromFileTextImporter(obtainedSettingsFilePath));
			var defaultSettings = RegistryTreeImage.Import(new RegistryTreeImageFromFileTextImporter(defaultSettingsFilePath));

			// The defaults are passed first and the exported image second, so the tree written out
			// holds what differs from the defaults on this machine.
			var settingDifference = RegistrtryDifference.GetTreeDifference(defaultSettings, obtainedSettings);

			var diferenceExporter = new RegistryTreeImageToFileExporter(differenceFilePath);
			diferenceExporter.ExportRegistryTreeImage(settingDifference);
		}
		
		private readonly IWinRegistry _winRegistry;

		private static readonly string HKCU_IESettingsRegistryPath = Registry.CurrentUser + @"\Software\Microsoft\Internet Explorer\Main";
		
		private const string StartPageRegistryValueName = "Start Page";

		private const string SecondaryStartPagesRegistryValueName = "Secondary Start Pages";

		private readonly string HKLM_DefaultsPath;

		private readonly string HKLM_ObtainedPath;

		private readonly string HKCU_DefaultsPath;

		private readonly string HKCU_ObtainedPath;
	}
}
