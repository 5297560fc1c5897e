/*
 * Collects the prefs.js and user.js files of each Firefox profile into a Mozilla Firefox folder,
 * using the file collection base. Each file is described by a search pattern with one wildcard
 * profile segment and a top-directory-only search. The module is enabled only when the base flag
 * is set and the Firefox Profiles folder exists.
 */
using System.Collections.Generic;
using System.IO;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Modules.FilesProcessingModules.FilesCollectionModules;
using SyviTec.Model.Modules.FilesProcessingModules.ServiceStuctures;

namespace SyviTec.Model.Modules.BrowsersFeaturesExtrctionModules.MozillaFirefox
{
    [IEF.Export(typeof(Module))]
    public class FirefoxFilesCollector : FilesEntitiesCollectBase
    {
        public FirefoxFilesCollector(ILogger logger, IFileSystemUtils fileSystemUtils)
            : base(logger, fileSystemUtils)
        {
			Priority = ModulePriority.Low;
        }

        private static string PrefsFileSearchPattern
        {
            get { return FirefoxCommonConstants.FeatureFilesBasePath + FirefoxCommonConstants.PrefsSearchPattern; }
        }

        private static string UserFileSearchPattern
        {
            get { return FirefoxCommonConstants.FeatureFilesBasePath + FirefoxCommonConstants.UserSearchPattern; }
        }

        protected override List<SearchFileInfo> FilesToCollect
        {
            get
            {
                var searchFileInfos = new List<SearchFileInfo>();
                // TopDirectoryOnly differs from the AllDirectories search that
                // FirefoxFeatureExtractor uses for the same prefs.js pattern.
                searchFileInfos.Add(new SearchFileInfo(PrefsFileSearchPattern, string.Empty, false, SearchOption.TopDirectoryOnly));
                searchFileInfos.Add(new SearchFileInfo(UserFileSearchPattern, string.Empty, false, SearchOption.TopDirectoryOnly));
                return searchFileInfos;
            }
        }

        protected override bool IncludeBaseDirectory
        {
            get { return true; }
        }

        public override string ModuleName
        {
            get { return "Collecting Mozilla Firefox files"; }
        }

        protected override string BaseDirectory
        {
            get { return "Mozilla Firefox"; }
        }

        /// <summary>
        /// The getter checks the disk on every read, so its result can change during a run if the
        /// Profiles folder appears or is removed.
        /// </summary>
        protected override bool Enabled
        {
            get
            {
                if (base.Enabled)
                {
                    if (Directory.Exists(FirefoxCommonConstants.FFProfilesPath))
                    {
                        return true;
                    }
                }
                return false;
            }
            set
            {
                base.Enabled = value;
            }
        }
    }
}
