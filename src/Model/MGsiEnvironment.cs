/*
 * Lays out and cleans up the tool's temporary folders and locates files beside the executing
 * assembly. The constructor creates a randomly named root under the local temp path.
 * CreateTempEnvironment then creates hidden report and DLL cache subfolders beneath that root,
 * ClearTemp empties the report folder between runs, and ClearTempEnvironment deletes the whole
 * root. The class also picks the license agreement file for a culture, falling back to the English
 * file when the localized one is missing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec.Model
{
    internal class MGsiEnvironment : IMgsiEnvironment
    {
        private readonly ILogger _logger;
        private readonly IFileSystemUtils _fileSystemUtils;

        private const string GsiExeName = "GetSystemInfo.exe";
        private const string EulaFileExt = "rtf";

        /// <summary>
        /// The report folder and the DLL cache, both derived from RootTempPath. That property is
        /// therefore assigned in the constructor before this list is built.
        /// </summary>
        private readonly List<string> _environmentList;

        public MGsiEnvironment(ILogger logger, IFileSystemUtils filesystemUtils)
        {
            _logger = logger;
            _fileSystemUtils = filesystemUtils;
            GeneralSettingsFile = @"GSI.exe.config";
            // The root directory is created on disk here, under a name from
            // Path.GetRandomFileName, so separate instances normally get separate roots.
            RootTempPath = GetSystemInfoRootTemp();
            _environmentList = new List<string>
            {
                TempPath,
                DllCachePath
            };
        }

        /// <summary>
        /// The existence check only logs; creation and hiding are attempted for every folder either
        /// way. Failures from creating or hiding propagate, while a failure to grant access rights
        /// is logged and ignored.
        /// </summary>
        public void CreateTempEnvironment()
        {
            _environmentList.ForEach(curDir =>
            {
                if(!_fileSystemUtils.IsDirectoryExists(curDir))
                {
                    _logger.WriteDebug("Directory \"{0}\" isn't existed", curDir);
                }
                var dirInfo = _fileSystemUtils.CreateDirectory(curDir);
                _logger.WriteDebug("Directory \"{0}\" is created", curDir);
                _fileSystemUtils.SetFileHidden(dirInfo);
                _logger.WriteDebug("Attribute Hidden is set for dirrectory \"{0}\"", curDir);

                try
                {
                    // The DLL cache holds programs that GSI starts, so only the report folder is
                    // opened to every account.
                    if(curDir == TempPath)
                    {
                        _fileSystemUtils.SetFullAccessRightsForEveryone(curDir);
                    }
                }
                catch(Exception ex)
                {
                    _logger.WriteError("Set full access rights to \"{0}\" failed with exception:\n {1}", curDir, ex);
                }
            }
            );
        }

        /// <summary>
        /// Only the contents are removed, so the folder stays in place for the next run. A failed
        /// delete is not logged.
        /// </summary>
        public void ClearTemp()
        {
            if(_fileSystemUtils.IsDirectoryExists(TempPath))
            {
                if(_fileSystemUtils.TryDeleteDirectoryContent(TempPath))
                {
                    _logger.WriteDebug("Directory \"{0}\" is cleared", TempPath);
                }
            }
        }

        /// <summary>
        /// Deletes the root together with both subfolders. If the delete fails, nothing is logged
        /// and no exception is raised.
        /// </summary>
        public void ClearTempEnvironment()
        {
            _logger.WriteDebug("MGsiEnvironment.ClearTempEnvironment() is invoked");
            if(_fileSystemUtils.IsDirectoryExists(RootTempPath))
            {
                if(_fileSystemUtils.TryDeleteDirectory(RootTempPath))
                {
                    _logger.WriteDebug("Directory \"{0}\" is deleted", RootTempPath);
                }
            }
        }

        public string CurrentExecutableAssemblyPath
        {
            get
            {
                // This is the directory of the assembly containing this code, which is where the
                // EULA files and the old executable are looked up.
                string executablePath =
                    Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                return executablePath;
            }
        }

        public string GeneralSettingsFile
        {
            get;
            private set;
         }

        public string TempPath
        {
            get
            {
                return Path.Combine(RootTempPath, "GetSystemInfo");
            }
        }

        public string DllCachePath
        {
            get
            {
                return Path.Combine(RootTempPath, "GetSystemInfoDllCache");
            }
         }

        public string RootTempPath
        {
            get;
            private set;
        }

        public string OldGsiExePath
        {
            get
            {
                return Path.Combine(CurrentExecutableAssemblyPath, GsiExeName);
            }
        }

        /// <summary>
        /// The localized file is checked with File.Exists, but the fallback English path is
        /// returned without any existence check.
        /// </summary>
        public string GetLocalizedEulaFilePath(CultureInfo culture)
        {
            string eulaFileName = GetLocalizedEulaFilePath(culture.IetfLanguageTag);
            _logger.WriteDebug(@"Localized EULA file name is ""{0}""", eulaFileName);
            string eulaFilePath = Path.Combine(CurrentExecutableAssemblyPath, eulaFileName);
            _logger.WriteDebug(@"Localized EULA file path is ""{0}""", eulaFilePath);
            if(File.Exists(eulaFilePath))
            {
                _logger.WriteDebug(@"Localized EULA file has been found");
                return eulaFilePath;
            }
            _logger.WriteError(@"Localized eula file ""{0}"" has not been found", eulaFilePath);
            string defaultEulaFileName = GetDefaultEulaFileName();
            string defaultEulaFilePath = Path.Combine(CurrentExecutableAssemblyPath, defaultEulaFileName);
            _logger.WriteDebug(@"Default EULA file path is ""{0}""", defaultEulaFilePath);
            return defaultEulaFilePath;
        }

        /// <summary>
        /// The tag is tested against each code as contained text, in the order listed, and the
        /// first hit wins. For example, "pt-BR" yields LicAgreementPt.rtf. Tags such as "en-US" or
        /// "zh-CN" contain none of the codes and get the English default, because Chinese is
        /// matched only through "cmn".
        /// </summary>
        private string GetLocalizedEulaFilePath(string ietfLanguageTag)
        {
            _logger.WriteDebug(@"Operating System IETF language code is {0}", ietfLanguageTag);
            if(ietfLanguageTag.ContainsI("ru"))
            {
                return CombineWithEulaExtension("LicAgreementRu");
            }
            if(ietfLanguageTag.ContainsI("de"))
            {
                return CombineWithEulaExtension("LicAgreementDe");
            }
            if(ietfLanguageTag.ContainsI("fr"))
            {
                return CombineWithEulaExtension("LicAgreementFr");
            }
            if(ietfLanguageTag.ContainsI("es"))
            {
                return CombineWithEulaExtension("LicAgreementEs");
            }
            if(ietfLanguageTag.ContainsI("it"))
            {
                return CombineWithEulaExtension("LicAgreementIt");
            }
            if(ietfLanguageTag.ContainsI("pt"))
            {
                return CombineWithEulaExtension("LicAgreementPt");
            }
            if(ietfLanguageTag.ContainsI("nl"))
            {
                return CombineWithEulaExtension("LicAgreementNl");
            }
            if(ietfLanguageTag.ContainsI("ja"))
            {
                return CombineWithEulaExtension("LicAgreementJA");
            }
            if(ietfLanguageTag.ContainsI("cmn"))
            {
                return CombineWithEulaExtension("LicAgreementZH_HUNG");
            }
            else
            {
                return GetDefaultEulaFileName();
            }
        }

        private string GetSystemInfoRootTemp()
        {
            // The random name goes under CommonConstants.LocalTempPath, and the full path of the
            // created directory is returned.
            string globalTempPath = Path.Combine(CommonConstants.LocalTempPath, Path.GetRandomFileName());
            return _fileSystemUtils.CreateDirectory(globalTempPath).FullName;
        }

        private static string GetDefaultEulaFileName()
        {
            return CombineWithEulaExtension("LicAgreementEn");
        }

        /// <summary>
        /// For example, "LicAgreementEn" becomes "LicAgreementEn.rtf".
        /// </summary>
        private static string CombineWithEulaExtension(string fileName)
        {
            return string.Format(@"{0}.{1}", fileName, EulaFileExt);
        }
    }
}
