/*
 * Reports file versions for cached files under the Bases\Cache folders of ProgramData and the
 * application data folder, where the "*" segment stands for any single folder name. The base class
 * searches these paths recursively with the listed patterns and calls GetVersionForFile for each
 * match. Each file is read through a temporary copy in the local temp folder.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using SyviTec.IEF;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec.Model.Modules.FilesVersionsExtractionModules
{
    [Export(typeof(CommonInterfaces.Module))]
    class KlBasesVersExtractor : ProductModulesVersionsExtractorBase
    {
        public KlBasesVersExtractor(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger, fileSystemUtils)
        { }

        protected override IEnumerable<string> FilesSearchPathes
        {
            get
            {
                var res = new List<string>();

                res.Add(
                    PathUtilites.CombinePath(CommonConstants.ProgramDataDaldarioLab, "*", "Bases", "Cache"));

                res.Add(
                    PathUtilites.CombinePath(CommonConstants.ApplicationData, "Daldario Lab", "*", "Bases", "Cache"));

                return res;
            }
        }

        /// <summary>
        /// AllDirectories makes the search include every subfolder below each Cache folder.
        /// </summary>
        protected override SearchOption FilesSearchOptions => SearchOption.AllDirectories;

        protected override IEnumerable<string> FilesSearchPatterns
        {
            get
            {
                var res = new List<string>();

                // Each pattern expects an extra suffix after the binary extension, as in a cached
                // name of the form x.dll.abc.
                res.Add(
                    @"*.dll.*");

                res.Add(
                    @"*.exe.*");

                res.Add(
                    @"*.sys.*");

                res.Add(
                    @"*.kdl.*");

                res.Add(
                    @"*.enc1.*");

                return res;
            }
        }

        protected override string GetVersionForFile(string file)
        {
            _logger.WriteLog(@"Extracting version for cached file: """ + file + "\"");

            var ext = Path.GetExtension(file);
            // Path.GetExtension keeps only the last suffix, so a cached "x.dll.abc" is copied
            // under a random name ending in ".abc".
            var fileNameForCopy = Path.GetRandomFileName() + ext;

            var pathToCopy = Path.Combine(CommonConstants.LocalTempPath, fileNameForCopy);
            File.Copy(file, pathToCopy);

            _logger.WriteLog(@"File copied from """ + file + "\" to \"" + pathToCopy + "\".");

            // FileVersion is null when the copy has no version resource, and that null is returned
            // as is.
            var ver = FileVersionInfo.GetVersionInfo(pathToCopy).FileVersion;
            _fileSystemUtils.TryDeleteFile(pathToCopy);

            return ver;
        }

        public override string ModuleName
        {
            get
            {
                return "Getting information about versions of databases files for Daldario Lab products";
            }
        }

        public override string LogFileName
        {
            get
            {
                return Path.Combine(LogFileBasePath, $@"KL_Bases_Versions_{CommonConstants.ComputerName}.txt");
            }
        }
    }
}
