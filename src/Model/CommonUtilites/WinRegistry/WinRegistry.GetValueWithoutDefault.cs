/*
 * Reads one registry value by key path and value name, returning null when OpenKey yields no key.
 */
using Microsoft.Win32;

namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    public partial class WinRegistry
    {
        public object GetValue(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(keyName, redirection))
            {
                // Using with a null key is legal in C#; RegistryKey.GetValue also returns null for
                // an absent value.
                return key == null ? null : key.GetValue(valueName);
            }
        }
    }
}
