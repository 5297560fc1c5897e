/*
 * Regular expressions that recognize the parts of a text registry export line. These parts are key
 * headers in brackets, quoted value names followed by '=', type prefixes ending in ':', and string
 * or non-string values.
 */
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;
using System.Text.RegularExpressions;

namespace SyviTec.RegistryImages
{
    public static class RegistryImageRegExpressions
    {
        public static Regex ParamNameRegex = new Regex(@""".*""=", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant); //param name
        /// <summary>
        /// Anchored only at the start, so a line such as "[HKEY_CURRENT_USER\X] trailing" still
        /// matches.
        /// </summary>
        public static Regex RegKeyRegex = new Regex(@"^\[.*\]", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant); //registry key
        public static Regex TypeNameRegex = new Regex(@"=[^""]*:", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        public static Regex StrValueRegex = new Regex("=\".*\"", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);//string param value
        public static Regex NonStrValueRegex = new Regex(@"=.*:.*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);//nonstring param value
        public static Regex RegistryValueRegex = new Regex(@"("".*"")|@=(.*:)?.*");
        public static Regex RegistryStringValueRegex = new Regex(@""".*""="".*", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
    }
}
