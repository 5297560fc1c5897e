using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi;

namespace SyviTec.Model.CommonUtilites.WinRegistry
{
    /// <summary>
    /// Registry access by paths whose first segment is a hive name or alias, with optional bypass
    /// of WOW64 redirection.
    /// </summary>
    public class WinRegistry : IWinRegistry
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

        public bool KeyExists(string subKeyName, Wow3264Redirection redirection)
        {
            var rootKey = GetRootKey(subKeyName);
            var subKeyPath = GetSubKeyPath(subKeyName);

            if (redirection == Wow3264Redirection.WithoutRedirection)
            {
                // OpenRemoteBaseKey on the local machine name opens the hive itself instead of the
                // process's static Registry key.
                rootKey = RegistryKey.OpenRemoteBaseKey(RegistryKeyToRegistryHiveMap[rootKey], System.Environment.MachineName);
            }

            // The opened subkey is never disposed.
            return rootKey.OpenSubKey(subKeyPath) != null;
        }
        public bool KeyExists(string subKeyName)
        {
            return KeyExists(subKeyName, Wow3264Redirection.WithRedirection);
        }

        public object GetValue(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(keyName, redirection))
            {
                return key.GetValue(valueName);
            }
        }

        public IEnumerable<string> GetValueNames(string keyName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            using (var key = OpenKey(keyName, redirection))
            {
                return key.GetValueNames();
            }
        }

        public bool ValueExists(string keyName, string valueName, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            // The key check always uses redirection, while the value lookup uses the requested
            // mode, so the two can look at different views.
            return KeyExists(keyName) && GetValueNames(keyName, redirection).Any(vn => vn == valueName);
        }

        public RegistryValueKind GetValueType(string path, string valueName)
        {
            using (var rootKey = OpenKey(path))
            {
                return rootKey.GetValueKind(valueName);
            }
        }

        public IEnumerable<string> GetSubKeys(string path)
        {
            using (var key = OpenKey(path))
            {
                return key.GetSubKeyNames();
            }
        }

        public void Export(string destRegFilePath, string registryPath, Wow3264Redirection redirection = Wow3264Redirection.WithRedirection)
        {
            _logger.WriteLog("Extracting registry image from \"{0}\" to the \"{1}\" file.", registryPath, destRegFilePath);

            // The old file is removed first, so a leftover export cannot pass for a new one.
            _fileSystemUtils.DeleteFileIfExists(destRegFilePath);

            // reg.exe queries too slow, so regedit will be using here.
            var impagePullingArgs = $"/e \"{destRegFilePath}\" \"{registryPath}\"";
            // regedit runs with file-system redirection turned off when asked, so the native
            // regedit can be started from a 32-bit process.
            using (CreateWow64redirectionDisabler(redirection))
            {
                // The exit code is not checked, and the export is kept at destRegFilePath without
                // deletion.
                _processRunUtils.SaveProgramOutputFile(
                    new ProcessStartSettings("regedit.exe", impagePullingArgs, "", TimeSpan.FromMinutes(1), false),
                    destRegFilePath);
            }

            _logger.WriteLog("Extraction of registry image is complete.");
        }

        // For extracting Registry Image.
        public static IEnumerable<string> GetAllRegistryKeyPaths(
            string root, Wow3264Redirection redirection = Wow3264Redirection.WithoutRedirection)
        {
            // Only the path below the hive is used; the redirected case always reads from HKLM,
            // whatever hive the root names.
            var rootKeyPath = GetSubKeyPath(root);

            var key = redirection == Wow3264Redirection.WithoutRedirection
                    ? OpenKey(root, redirection, true)
                    : Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKeyPath, false);

            if (key != null)
            {
                // Results collect in a static list that is never cleared, so repeated calls return
                // paths from earlier calls as well.
                RegistryKeysList.Add(key.Name);

                foreach (var subKeyName in key.GetSubKeyNames())
                {
                    // Recursion uses the default mode without redirection, whatever mode the
                    // caller gave.
                    GetAllRegistryKeyPaths(root + "\\" + subKeyName);
                }        

                return RegistryKeysList;
            }

            return new string[0];
        }

        private static readonly List<string> RegistryKeysList = new List<string>();   


        /// <summary>
        /// Lookups ignore case, so "hklm" and "HKEY_LOCAL_MACHINE" give the same key.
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
        /// Maps the static root keys to hives so the hives can be reopened through
        /// OpenRemoteBaseKey.
        /// </summary>
        private static readonly Dictionary<RegistryKey, RegistryHive> RegistryKeyToRegistryHiveMap =
            new Dictionary<RegistryKey, RegistryHive>
            {
               {Microsoft.Win32.Registry.LocalMachine, RegistryHive.LocalMachine},
               {Microsoft.Win32.Registry.CurrentUser, RegistryHive.CurrentUser},
               {Microsoft.Win32.Registry.ClassesRoot, RegistryHive.ClassesRoot},
               {Microsoft.Win32.Registry.CurrentConfig, RegistryHive.CurrentConfig},
               {Microsoft.Win32.Registry.Users, RegistryHive.Users},
            };

        public static RegistryKey GetFirstKey(string registryPath) =>
            ConvertRootKeyNameToValue(registryPath.Split('\\').First());

        // For nonexistent HKCU will be used HKEY_CURRENT_USER.
        public static RegistryKey GetRootKey(string registryPath) =>
            GetFirstKey(registryPath) ?? Microsoft.Win32.Registry.CurrentUser;

        /// <summary>
        /// A path with no backslash is returned whole, because IndexOf returns -1 and Substring
        /// starts at 0.
        /// </summary>
        public static string GetSubKeyPath(string registryPath) =>
            registryPath.Substring(registryPath.IndexOf('\\') + 1);

        private static RegistryKey OpenKey(string subKeyName, Wow3264Redirection redirection, bool writable = false)
        {
            var rootKey = GetRootKey(subKeyName);
            var subKeyPath = GetSubKeyPath(subKeyName);

            var currentMachineRootKey = OpenBaseKey(rootKey, redirection);

            // A bare hive name returns the base key itself; otherwise a missing subkey gives null,
            // which callers then dereference.
            return IsRootKey(subKeyName)
                ? currentMachineRootKey
                : currentMachineRootKey.OpenSubKey(subKeyPath, writable);
        }

        private static RegistryKey OpenBaseKey(RegistryKey rootKey, Wow3264Redirection redirection)
        {
            using (CreateWow64redirectionDisabler(redirection))
            {
                // The disabler is disposed when the method returns, so it covers only the opening
                // of the base key.
                return RegistryKey.OpenRemoteBaseKey(RegistryKeyToRegistryHiveMap[rootKey], System.Environment.MachineName);
            }
        }

        private static bool IsRootKey(string key) => RegistryKeysMap.ContainsKey(key);

        private RegistryKey OpenKey(string subKeyName, bool writable = false)
        {
            return OpenKey(subKeyName, Wow3264Redirection.WithRedirection, writable);
        }

        private static RegistryKey ConvertRootKeyNameToValue(string registryBranchName) =>
            RegistryKeysMap.ContainsKey(registryBranchName) ? RegistryKeysMap[registryBranchName] : null;

        private static IDisposable CreateWow64redirectionDisabler(Wow3264Redirection redirection)
        {
            // A null from here is allowed, since a using block skips disposal for null.
            return redirection == Wow3264Redirection.WithoutRedirection
                ? new Wow64FsRedirectionDisabler()
                : null;
        }
    }

}
