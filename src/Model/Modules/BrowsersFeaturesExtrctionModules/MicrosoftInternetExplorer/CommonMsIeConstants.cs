/*
 * Builds Internet Explorer registry paths by appending the relative path to a hive's RegistryKey,
 * whose string form is its name, e.g. "HKEY_CURRENT_USER\Software\Microsoft\Internet Explorer".
 */
using Microsoft.Win32;
using SyviTec.Model.CommonUtilites;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MicrosoftInternetExplorer
{
    public static class CommonMsIeConstants
    {
        public static readonly string MsIeBasePath = @"\Software\Microsoft\Internet Explorer";
        public static readonly string HKLMMsIeBasePath = Registry.LocalMachine + MsIeBasePath;
        public static readonly string HKCUMsIeBasePath = Registry.CurrentUser + MsIeBasePath;
    }
}
