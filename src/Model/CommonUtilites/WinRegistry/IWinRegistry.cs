/*
 * Registry access by full path such as "HKLM\SOFTWARE\X": key and value checks, value reads,
 * subkey listing and export of a key to a .reg file, each through a chosen WOW64 view.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    public interface IWinRegistry
    {
        bool KeyExists(string subKeyName, Wow3264Redirection redirection);

        object GetValue(string keyName, string valueName, object defaultValue, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);

        /// <summary>
        /// Gives null for a missing value.
        /// </summary>
        object GetValue(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);

        bool ValueExists(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);

        RegistryValueKind GetValueType(string path, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);

        IEnumerable<string> GetSubKeys(string path, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);

        /// <summary>
        /// Writes the key and its subkeys in registry-editor text form to destRegFilePath.
        /// </summary>
        void Export(string destRegFilePath, string registryPath, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection);
    }
}
