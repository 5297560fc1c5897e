/*
 * Reads a Firefox prefs file and turns its user_pref lines into a name-to-value dictionary. The
 * constructor only checks that the file exists. Every read of UserPref reads and parses the whole
 * file again, so it reflects the file's current content.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MozillaFirefox
{
    public class FirefoxPreferencesJsParser
    {
        public IDictionary<string, string> UserPref
        {
            get
            {
                var prefsJsFileLines = File.ReadAllLines(JSFileName);
                var userPrefs = ParseLinesToUserPrefs(prefsJsFileLines);
                return userPrefs;
            }
        }

        public string JSFileName
        {
            get; private set;
        }

        public FirefoxPreferencesJsParser(string fileName)
        {
            // A missing file throws FileNotFoundException, which FirefoxFeatureExtractor catches
            // and logs.
            if (File.Exists(fileName))
            {
                JSFileName = fileName;
            }
            else
                throw new FileNotFoundException(string.Format("File \"{0}\" is not found!", fileName));
        }

        private IDictionary<string, string> ParseLinesToUserPrefs(IEnumerable<string> prefsJsFileLines)
        {
            var userPrefs = new Dictionary<string,string>();
            foreach (var prefsLine in prefsJsFileLines)
            {
                // Lines are matched from their first character, so indented lines, comments and
                // pref( lines are ignored.
                if(!prefsLine.StartsWith(JSPrefsStart))
                    continue;

                var prefValues = new KeyValuePair<string,string>();
                if (TryParsePrefsLine(prefsLine, out prefValues))
                {
                    // Dictionary.Add throws ArgumentException if a name appears twice, and that
                    // exception leaves UserPref.
                    userPrefs.Add(prefValues.Key, prefValues.Value);
                }
            }
            return userPrefs;
        }

        private bool TryParsePrefsLine(string prefsLine, out KeyValuePair<string, string> parsedValues)
        {
            var prefsPart = prefsLine.After(JSPrefsStart).BeforeLast(")");
            // Splitting on every comma makes the value only the text up to the first comma after
            // the name, so a value that contains a comma is cut short. A line with no comma
            // returns false and is skipped.
            var parts = prefsPart.Split(',');
            if (parts.Length > 1)
            {
                parsedValues = new KeyValuePair<string, string>(ExtractTextFromQuotes(parts[0]), ExtractTextFromQuotes(parts[1]));
                return true;
            }
            parsedValues = new KeyValuePair<string, string>();
            return false;
        }

        private string ExtractTextFromQuotes(string str)
        {
            return str.After("\"").Before("\"");
        }

        private const string JSPrefsStart =  "user_pref(";
    }
}
