/*
 * Reports the Firefox home page and selected search engine found in the user_pref lines of each
 * profile's prefs.js. The constructor finds those files once and keeps one parser per file. Each
 * extraction step then asks every parser for one preference and writes one line per file that has
 * it. Nothing is parsed if the module is disabled or no profiles folder exists when the module is
 * constructed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MozillaFirefox
{
    [IEF.Export(typeof(Module))]
    public sealed class FirefoxFeatureExtractor : BrowserFeatureExtractionBase
    {
        private readonly IFileSystemUtils _fileSystemUtils;
        private readonly List<FirefoxPreferencesJsParser> _innerPreferencesJsParsers = new List<FirefoxPreferencesJsParser>();

        public FirefoxFeatureExtractor(ILogger logger, IFileSystemUtils fileSystemUtils)
            : base(logger)
        {
            _fileSystemUtils = fileSystemUtils;
            // Enabled is checked only here, at construction, so a profiles folder created later is
            // not picked up by this instance.
            if (Enabled)
            {
                var prefJsFiles = GetPrefJsFiles();
                foreach (var prefeJsFile in prefJsFiles)
                {
                    try
                    {
                        _logger.WriteDebug("Current file is \"{0}\"", prefeJsFile);
                        _innerPreferencesJsParsers.Add(new FirefoxPreferencesJsParser(prefeJsFile));
                    }
                    catch (FileNotFoundException e)
                    {
                        _logger.WriteError(e.ToString());
                    }
                }
            }
        }

    	protected override void ExtractHomePage()
    	{
    	    var homePages = ExtractUserPrefLines("browser.startup.homepage");
			WriteTextToHomepageFile(homePages);
    	}

        private IEnumerable<string> GetPrefJsFiles()
        {
            return _fileSystemUtils.GetFilesByPattern(FirefoxCommonConstants.FeatureFilesBasePath + FirefoxCommonConstants.PrefsSearchPattern, SearchOption.AllDirectories);
        }

		protected override void ExtactSearchOptions()
		{
            var searchOptions = ExtractUserPrefLines("browser.search.selectedEngine");
            WriteTextToSearchOptionsFile(searchOptions);
		}
        /// <summary>
        /// Each parser re-reads its file through UserPref. A hit produces a line such as
        /// browser.startup.homepage:"about:home" was extracted from this file: "&lt;path&gt;" .
        /// With no hits the result is empty, and the Write helper then writes nothing.
        /// </summary>
        private string ExtractUserPrefLines(string optionName)
        {
            var stringBuilder = new StringBuilder();
            foreach (var firefoxPreferencesJsParser in _innerPreferencesJsParsers)
            {
                _logger.WriteDebug("Parse file \"{0}\"", firefoxPreferencesJsParser.JSFileName);
                string option;
                if (firefoxPreferencesJsParser.UserPref.TryGetValue(optionName, out option))
                {                    
                    stringBuilder.AppendFormat("{1}:\"{2}\" was extracted from this file: \"{0}\" ." + Environment.NewLine, firefoxPreferencesJsParser.JSFileName, optionName, option);
                }
            }
            return stringBuilder.ToString();
        }

		protected override void ExtractNonDefaultSettings()
		{
		}

		protected override void ExtractInstalledExtensions()
		{
		}

        protected override string BaseDirectory
    	{
    		get { return "Mozilla Firefox"; }
    	}

        /// <summary>
        /// True only when the base flag is set and the Profiles folder exists. The setter still
        /// stores the flag in the base class.
        /// </summary>
        protected override bool Enabled
        {
            get
            {
                if (base.Enabled)
                {
                    if (Directory.Exists(FirefoxCommonConstants.FFProfilesPath))
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                base.Enabled = value;
            }
        }
    }
}
