/*
 * Holds per-module enabled flags read from an XML configuration and answers whether a module
 * should run. Until ReadModulesSettings receives a non-null element, any module not listed counts
 * as enabled. After that call, unlisted modules count as disabled, so only modules listed with a
 * true value run. GetModuleSettings stores a new entry for an unknown name using the default in
 * force at that moment, and later changes to the default no longer affect that entry.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SyviTec.Model.CommonInterfaces;
using System.Linq;

namespace SyviTec.Model
{
	internal class DataCollectorSettings : IDataCollectorSettings
	{
		public DataCollectorSettings(string moduleName, bool enabled)
		{
			ModuleName = moduleName;
			Enabled = enabled;
		}
		public string ModuleName
		{
			get;
			set;
		}
		public bool Enabled
		{
			get;
			set;
		}
	}
	internal class ModulesConfigurator : IModulesConfiguration
	{
		private bool _allDataCollectorsEnabled
		{
			get;
			set;
		}
		private List<IDataCollectorSettings> _configuredModules = new List<IDataCollectorSettings>();
		public ModulesConfigurator()
		{
			_allDataCollectorsEnabled = true;
		}

		/// <summary>
		/// Names are matched with ordinal string equality, and the first stored entry wins, so for
		/// a name listed twice the earlier entry decides.
		/// </summary>
		public bool IsModuleEnabled(string moduleName)
		{
			var moduleSettings = FindModuleSettings(moduleName);
			if(moduleSettings != null)
				return moduleSettings.Enabled;
			return _allDataCollectorsEnabled;
		}

		public IDataCollectorSettings GetModuleSettings(string moduleName)
		{
			var moduleSettings = FindModuleSettings(moduleName);
			if(moduleSettings != null)
				return moduleSettings;
			var settings = new DataCollectorSettings(moduleName, _allDataCollectorsEnabled);
			_configuredModules.Add(settings);
			return settings;
		}

		/// <summary>
		/// The default flips to false as soon as a non-null element arrives, even when no setting
		/// nodes are found. The XPath starts with "/", so it is evaluated from the document root
		/// whichever element is passed. Entries are appended without clearing earlier ones, so a
		/// second read cannot override names that were already stored.
		/// </summary>
		public void ReadModulesSettings(XmlElement configDocumentElement)
		{
			if(configDocumentElement == null)
				return;
			_allDataCollectorsEnabled = false;
			var allModules = configDocumentElement.SelectNodes("/configuration/userSettings/EnabledModules/setting")
				?.Cast<XmlElement>();
			if(allModules == null)
				return;
			foreach(var module in allModules)
			{
				var moduleName = module.Attributes["name"]?.Value;
				if(string.IsNullOrEmpty(moduleName))
				{
					continue;
				}
					var isModuleEnabled = GetEnabledValue(module);
					_configuredModules.Add(new DataCollectorSettings(moduleName, isModuleEnabled));
			}
		}

        /// <summary>
        /// Convert.ToBoolean accepts only "true" or "false", ignoring case and surrounding
        /// whitespace. A missing value node gives null, which converts to false. Other text, such
        /// as "1" or "yes", throws FormatException and is treated as false.
        /// </summary>
        private static bool GetEnabledValue(XmlElement moduleSettings)
        {
            var enabledXmlNode = moduleSettings.SelectSingleNode("value");
            string value = enabledXmlNode != null
                ? enabledXmlNode.InnerText.ToLower()
                : null;
            bool isModuleEnabled;
            try
            {
                isModuleEnabled = Convert.ToBoolean(value);
            }
            catch(FormatException)
            {
                isModuleEnabled = false;
            }
            return isModuleEnabled;
        }

        private IDataCollectorSettings FindModuleSettings(string moduleName)
        {
            return _configuredModules.FirstOrDefault(ms => ms.ModuleName == moduleName);
        }
    }
}
