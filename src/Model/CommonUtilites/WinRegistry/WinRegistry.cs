/*
 * Reads registry keys and values from paths written as a hive name followed by a key path, and
 * exports keys to .reg files with regedit. Each path is split into its first segment, which
 * RegistryKeysMap turns into a hive, and the rest, which is opened below that hive. An unknown
 * first segment falls back to HKEY_CURRENT_USER, with the whole path used as the key path. The
 * Wow3264Redirection argument chooses between the predefined hive and its 64-bit view, and for
 * Export also whether Wow64FsRedirectionDisabler is in effect while regedit runs. Missing keys
 * give defaults or empty results.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Linq;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi;

namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    public partial class WinRegistry : IWinRegistry
    {
        private readonly IFileSystemUtils _fileSystemUtils;
        private readonly IProcessRunUtils _processRunUtils;
        private readonly ILogger _logger;

        public WinRegistry(IFileSystemUtils fileSystemUtils, IProcessRunUtils processRunUtils, ILogger logger)
        {
            _fileSystemUtils = fileSystemUtils;
            _processRunUtils = processRunUtils;
            _logger = logger;
        }

        /// <summary>
        /// E.g. "HKLM\Software\X" is looked up as "Software\X" under LocalMachine, while
        /// "Software\X" has no known hive and is looked up as "Software\X" under CurrentUser.
        /// </summary>
        public bool KeyExists(string subKeyName, Wow3264Redirection redirection)
        {
            var rootKey = GetRootKey(subKeyName, redirection);
            var path = GetSubKeyPath(subKeyName);
            using (var key = rootKey.OpenSubKey(path))
            {
                return key != null;
            }
        }

        public bool KeyExists(string subKeyName)
        {
            return KeyExists(subKeyName, Wow3264Redirection.WithRedirection);
        }

        public  object GetValue(string keyName, string valueName, object defaultValue, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            // OpenKey returns null for a missing key, which gives the default value.
            using (var key = OpenKey(keyName, redirection))
            {
                // A missing value on an existing key also yields defaultValue, through
                // RegistryKey.GetValue.
                return key == null ? defaultValue : key.GetValue(valueName, defaultValue);
            }
        }

        public  IEnumerable<string> GetValueNames(string keyName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(keyName, redirection))
            {
                // GetValueNames returns an array, so the names stay usable after the key is
                // disposed.
                return key == null ? new string[] {} : key.GetValueNames();
            }
        }

        /// <summary>
        /// Opens the key twice, once to test it and once to list its names; the name match is an
        /// exact string comparison.
        /// </summary>
        public  bool ValueExists(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            if(!KeyExists(keyName, redirection))
                return false;
            return GetValueNames(keyName, redirection).Any(vn => vn == valueName);
        }

        public  RegistryValueKind GetValueType(string path, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(path, redirection))
            {
                // For an existing key the kind comes from RegistryKey.GetValueKind.
                return key == null ? RegistryValueKind.None : key.GetValueKind(valueName);
            }
        }

        public  IEnumerable<string> GetSubKeys(string path, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(path, redirection))
            {
                return key == null ? new string[] {} : key.GetSubKeyNames();
            }
        }

        public  void Export(string destRegFilePath, string registryPath, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            _logger.WriteLog("Extracting registry image from \"{0}\" to the \"{1}\" file.", registryPath, destRegFilePath);

            // Deleting the destination first means a file left over from an earlier export cannot
            // pass for this run's output.
            _fileSystemUtils.DeleteFileIfExists(destRegFilePath);

            // A trailing backslash before the closing quote would escape it, so it is dropped.
            string args = string.Format("/e \"{0}\" \"{1}\"", destRegFilePath, registryPath.TrimEnd('\\'));

            // For WithRedirection the disabler is null, which using accepts, so nothing is
            // disabled.
            using (CreateWow64redirectionDisabler(redirection))
            {
                // A one-minute TimeSpan goes with the settings, and since no result file is given,
                // SaveProgramOutputFile leaves the export at destRegFilePath.
                _processRunUtils.SaveProgramOutputFile(new ProcessStartSettings("regedit.exe", args, "", TimeSpan.FromMinutes(1), false), destRegFilePath);
            }

            _logger.WriteLog("Extraction of registry image is complete.");
        }

        /// <summary>
        /// Recursively collects the full names of the key and all subkeys. WithRedirection opens
        /// the path under HKEY_LOCAL_MACHINE whatever its prefix, while recursion always uses
        /// WithoutRedirection. Each call collects its own list.
        /// </summary>
        public static IEnumerable<string> GetAllRegistryKeyPaths(string root, Wow3264Redirection redirection = Wow3264Redirection.WithoutRedirection)
        {
            string path = GetSubKeyPath(root);
            RegistryKey key = redirection == Wow3264Redirection.WithoutRedirection
                                  ? OpenKey(root, redirection)
                                  : Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);

            if (key != null)
            {
                // key.Name is the full name with the long hive name, e.g.
                // "HKEY_LOCAL_MACHINE\Software" even when root was "HKLM\Software".
                var registryKeysList = new List<string> { key.Name };
                var directories = key.GetSubKeyNames();
                // Child names are read and the key is closed before recursing, so no handle stays
                // open during the descent.
                key.Close();

                foreach (var rk in directories)
                {
                    // Children are addressed by extending the root string, so "HKLM\Software" with
                    // child "A" recurses on "HKLM\Software\A", and each key is listed before its
                    // subtree.
                    registryKeysList.AddRange(GetAllRegistryKeyPaths(root + "\\" + rk, Wow3264Redirection.WithoutRedirection));
                }
                return registryKeysList;
            }
            return new string[] {};
        }

        /// <summary>
        /// Returns the hive for the first backslash-separated segment, or null if that segment is
        /// not one of the names in RegistryKeysMap.
        /// </summary>
        public static RegistryKey GetFirstKey(string registryPath)
        {
            return ConvertRootKeyNameToValue(registryPath.Split('\\').First());
        }
        /// <summary>
        /// WithoutRedirection swaps the hive for its 64-bit view; any other value returns the
        /// predefined hive.
        /// </summary>
        private static RegistryKey GetRootKey(string registryPath, Wow3264Redirection redirection)
        {
            var rootKey = GetFirstKey(registryPath) ?? Microsoft.Win32.Registry.CurrentUser;

            if (redirection == Wow3264Redirection.WithoutRedirection)
            {
                rootKey = OpenBaseKey(rootKey, redirection);
            }
            return rootKey;
        }

        /// <summary>
        /// Returns everything after the first backslash; with no backslash, IndexOf gives -1 and
        /// the whole string comes back. E.g. "HKLM\A\B" gives "A\B", and "Software" stays
        /// "Software".
        /// </summary>
        public static string GetSubKeyPath(string registryPath)
        {
            return registryPath.Substring(registryPath.IndexOf('\\') + 1);
        }

        private static RegistryKey OpenKey(string subKeyName, Wow3264Redirection redirection, bool writable = false)
        {
            var baseKey = GetRootKey(subKeyName, redirection);
            var subKey = GetSubKeyPath(subKeyName);
            // A path that is only a hive name returns the hive key itself instead of opening a
            // subkey.
            return IsRootKey(subKeyName) ? baseKey : baseKey.OpenSubKey(subKey, writable);
        }

        private static RegistryKey OpenBaseKey(RegistryKey rootKey, Wow3264Redirection redirection)
        {
            // The redirection argument is not read, and the view is always Registry64. The map
            // lookup succeeds because rootKey comes from RegistryKeysMap or is CurrentUser.
            return RegistryKey.OpenBaseKey(RegistryKeyToRegistryHiveMap[rootKey], RegistryView.Registry64);
        }

        private static bool IsRootKey(string key)
        {
            // The whole string must be a hive name, in any letter case; "HKLM\Software" is not a
            // root key.
            return RegistryKeysMap.ContainsKey(key);
        }

        private  RegistryKey OpenKey(string subKeyName, bool writable = false)
        {
            return OpenKey(subKeyName, Wow3264Redirection.WithRedirection, writable);
        }

        private static RegistryKey ConvertRootKeyNameToValue(string registryBranchName)
        {
            return RegistryKeysMap.ContainsKey(registryBranchName) ? RegistryKeysMap[registryBranchName] : null;
        }

        private static IDisposable CreateWow64redirectionDisabler(Wow3264Redirection redirection)
        {
            return redirection == Wow3264Redirection.WithoutRedirection ? new Wow64FsRedirectionDisabler() : null;
        }

        /// <summary>
        /// Short and long spellings map to the same five hives and are compared without regard to
        /// case.
        /// </summary>
        private static readonly Dictionary<string, RegistryKey> RegistryKeysMap = new Dictionary<string, RegistryKey>(StringComparer.InvariantCultureIgnoreCase)
        {
            {"HKLM", Microsoft.Win32.Registry.LocalMachine},
            {"HKEY_LOCAL_MACHINE", Microsoft.Win32.Registry.LocalMachine},
            {"HKCU", Microsoft.Win32.Registry.CurrentUser},
            {"HKEY_CURRENT_USER", Microsoft.Win32.Registry.CurrentUser},
            {"HKCR", Microsoft.Win32.Registry.ClassesRoot},
            {"HKEY_CLASSES_ROOT", Microsoft.Win32.Registry.ClassesRoot},
            {"HKCC", Microsoft.Win32.Registry.CurrentConfig},
            {"HKEY_CURRENT_CONFIG", Microsoft.Win32.Registry.CurrentConfig},
            {"HKU", Microsoft.Win32.Registry.Users},
            {"HKEY_USERS", Microsoft.Win32.Registry.Users}
        };

        /// <summary>
        /// Keyed by the same predefined instances that RegistryKeysMap holds, so every key returned
        /// by GetRootKey is found here.
        /// </summary>
        private static readonly Dictionary<RegistryKey, RegistryHive> RegistryKeyToRegistryHiveMap = new Dictionary<RegistryKey, RegistryHive>()
        {
            { Microsoft.Win32.Registry.LocalMachine, RegistryHive.LocalMachine },
            { Microsoft.Win32.Registry.CurrentUser, RegistryHive.CurrentUser },
            { Microsoft.Win32.Registry.ClassesRoot, RegistryHive.ClassesRoot },
            { Microsoft.Win32.Registry.CurrentConfig, RegistryHive.CurrentConfig },
            { Microsoft.Win32.Registry.Users, RegistryHive.Users },
        };
    }
}
