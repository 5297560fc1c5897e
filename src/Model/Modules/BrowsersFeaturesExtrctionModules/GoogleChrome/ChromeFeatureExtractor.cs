/*
 * Reads the browser's default-profile "Preferences" and "Secure Preferences" JSON files with
 * Newtonsoft.Json. It writes home page entries, the default search provider and extension names
 * through the base class's output writers. Each file is parsed through a LazyValueHolder when its
 * root is first needed, and a missing file gives null, which AvailablePreferences filters out. For
 * each feature, Preferences is checked before Secure Preferences, and the search stops at the
 * first file that yields data. The module is enabled only when the base allows it and the
 * Preferences file exists.
 */
using System.IO;
using System.Linq;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using Newtonsoft.Json.Linq;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.GoogleChrome 
{
    [IEF.Export(typeof (CommonInterfaces.Module))]
    public sealed class ChromeFeatureExtractor : BrowserFeatureExtractionBase
    {
        public const string PrferencesFileName     = "Preferences";
        public const string SecurePreferencesFileName   = "Secure Preferences";
        /// <summary>
        /// The default profile directory under the local application data folder.
        /// </summary>
        public static readonly string ChromDefaultPreferencesBasePath = Path.Combine(CommonConstants.LocalApplicationData
            , @"Google\Chrome\User Data\Default");
        public static readonly string ChromePreferencesPath       = Path.Combine(ChromDefaultPreferencesBasePath, PrferencesFileName);
        public static readonly string ChromeSecurePreferencesPath = Path.Combine(ChromDefaultPreferencesBasePath, SecurePreferencesFileName);
        private readonly LazyValueHolder<JObject> _preferencesJson;
        private readonly LazyValueHolder<JObject> _securePreferencesJson;
        private JObject                           PreferencesRoot => _preferencesJson.Value;
        private JObject                           SecurePreferencesRoot => _securePreferencesJson.Value;

        /// <summary>
        /// Preferences comes before Secure Preferences, and null roots from missing files are
        /// dropped. Each enumeration reads both holders' values.
        /// </summary>
        private System.Collections.Generic.IEnumerable<JObject> AvailablePreferences =>
            new[] {PreferencesRoot, SecurePreferencesRoot}.Where(obj => obj!=null);

        public ChromeFeatureExtractor(ILogger logger) : base(logger)
        {
            //We need a lazy-initialized properties since if scanner is not active we no need them
            _preferencesJson       = new LazyValueHolder<JObject>(()=>GetRootObjectFromJsonFile(ChromePreferencesPath));
            _securePreferencesJson = new LazyValueHolder<JObject>(()=>GetRootObjectFromJsonFile(ChromeSecurePreferencesPath));
        }

        protected override void ExtractHomePage()
        {
            _logger .WriteLog("Extraction of information about Google Chrome home pages has started.");

            foreach (var aPreferencesRoot in AvailablePreferences)
            {
                var entries = new[] { "homepage", "homepage_is_newtabpage" };
                var foundAny = false;

                foreach (var entry in entries)
                {
                    // |= is used instead of ||, so the second entry is still written after the
                    // first one is found.
                    foundAny |= TryWriteJsonEntryToHomepageFile(aPreferencesRoot, entry);
                }

                if (foundAny)
                {
                    //Lets Abort search if any preferences found
                    break;
                }
            }


            _logger.WriteSeparator();
        }

        protected override void ExtactSearchOptions()
        {
            bool defaultSearchProviderFound = false;
            foreach (var preferencesRoot in AvailablePreferences)
            {
                // SelectToken follows the dotted path and returns null if any segment is missing.
                var readerToken = preferencesRoot.SelectToken("default_search_provider_data.template_url_data");
                if (readerToken == null)
                    continue;
                
                defaultSearchProviderFound = true;
                // The whole token is written as its JSON text.
                WriteTextToSearchOptionsFile(readerToken.ToString());
                break;
            }

            string logText = defaultSearchProviderFound ? "Default search provider for Google Chrome found successfully."
                : @"Default search provider for Google Chrome not found.";

            _logger.WriteLog(logText);
            _logger.WriteSeparator();
        }

        protected override void ExtractNonDefaultSettings() { }

        protected override void ExtractInstalledExtensions()
        {
            bool extensionsFound = false;
            _logger.WriteLog("Extraction of information about Google Chrome installed extensions.");

            foreach (var preferencesRoot in AvailablePreferences)
            {
                var node = preferencesRoot.SelectToken("extensions.settings");
                // An existing node counts as found even when empty, and that alone stops the
                // search before Secure Preferences is checked.
                if (node!=null)
                    extensionsFound = true;

                if (node != null && node.Any())
                {
                    // Enumerating the settings object yields one property per extension. The
                    // property's Path plus ".manifest.name" selects that extension's name from the
                    // same root.
                    foreach (var extension in node)
                    {
                        var exstensionInfoPath = $"{extension.Path}.manifest.name";
                        var extNameTokenObj = preferencesRoot.SelectToken(exstensionInfoPath);

                        if (extNameTokenObj != null)
                        {
                            var extName = extNameTokenObj.Value<string>();
                            WriteTextToPluginsFile(extName);
                        }
                    }
                }

                if (extensionsFound)
                    break;
            }


            _logger.WriteSeparator();
        }

        /// <summary>
        /// A true base value is not enough on its own; the Preferences file must also exist on
        /// disk.
        /// </summary>
        protected override bool                   Enabled
        {
            get
            {
                if (base.Enabled)
                {
                    //Secure preferences not exists at the start
                    //users only the main preferences file 
                    if (File.Exists(ChromePreferencesPath))
                    {
                        return true;
                    }
                }
                return false;
            }
            // The setter only forwards to the base, so the getter can still return false after
            // Enabled is set to true.
            set { base.Enabled = value; }
        }

        protected override string                 BaseDirectory => "Google Chrome";

        private bool TryWriteJsonEntryToHomepageFile(JObject preferencesRoot, string entry)
        {
            JToken homePageValue;
            // JObject.TryGetValue only looks at top-level properties of the root.
            if (preferencesRoot.TryGetValue(entry, out homePageValue))
            {
                // Writes lines in the form entry:"value".
                WriteTextToHomepageFile($"{entry}:\"{homePageValue.Value<string>()}\"");
                return true;
            }

            return false;
        }

        private JObject GetRootObjectFromJsonFile(string filePath)
        {
            // A separator is logged on every parse attempt, whether or not the file exists.
            _logger.WriteSeparator();

            if (File.Exists(filePath))
            {
                _logger .WriteLog("File \"{0}\" found.", filePath);

                var fileContent = File.ReadAllText(filePath);
                // Invalid JSON, or a root that is not an object, makes JObject.Parse throw. That
                // exception propagates to the caller that first reads the root.
                return JObject.Parse(fileContent);
            }
            else
            {
                    _logger.WriteLog("The \"{0}\" file was not found. Google Chrome might not be installed.", filePath);
                return null;
            }
        }
    }
}
