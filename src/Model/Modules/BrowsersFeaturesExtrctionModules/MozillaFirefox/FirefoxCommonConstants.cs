/*
 * Holds the Firefox profile paths and file names shared by the feature extractor and the file
 * collector. FeatureFilesBasePath ends in a wildcard segment, so appending "prefs.js" gives
 * Profiles\*\prefs.js, which matches that file in any profile folder.
 */
using System.IO;
using SyviTec.Model.CommonUtilites;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MozillaFirefox
{
    public class FirefoxCommonConstants
    {
        public static readonly string FFProfilesPath = Path.Combine(CommonConstants.ApplicationData, @"Mozilla\Firefox\Profiles");
        public static readonly string FeatureFilesBasePath = FFProfilesPath + @"\*\";

        public static readonly string PrefsSearchPattern = "prefs.js";
        public static readonly string UserSearchPattern = "user.js";
    }
}
