using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;
using SyviTec.Model.Modules.FilesProcessingModules.ServiceStuctures;

namespace SyviTec.Model.Modules.FilesProcessingModules.FilesCollectionModules
{
    /// <summary>
    /// Copies the files matched by FilesToCollect into the module's folder. A file keeps its path
    /// below the folder its pattern's folder part matched (the base directory); with
    /// IncludeBaseDirectory that folder's name is kept as well, so e.g. Profiles\*\prefs.js copies
    /// each profile's prefs.js to &lt;module folder&gt;\&lt;profile&gt;\prefs.js.
    /// </summary>
    public abstract class FilesEntitiesCollectBase : Module
    {
        private readonly IFileSystemUtils _fileSystemUtils;

        protected FilesEntitiesCollectBase(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger)
        {
            _fileSystemUtils = fileSystemUtils;
        }

        protected abstract List<SearchFileInfo> FilesToCollect { get; }

        protected virtual bool IncludeBaseDirectory => false;

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);
            var filesToCollect = FilesToCollect;
            var progressValue = 0m;
            var progressChange = filesToCollect.Count > 0 ? 100m / filesToCollect.Count : 0;

            foreach (var searchFileInfo in filesToCollect)
            {
                CollectFiles(searchFileInfo);
                setProgressValue(Convert.ToInt32(progressValue += progressChange));
            }
            setProgressValue(100);
        }

        private void CollectFiles(SearchFileInfo searchFileInfo)
        {
            _logger.WriteLog("Collecting files by pattern \"{0}\"", searchFileInfo.Pattern);
            var destinationDirectory = Path.Combine(LogFileBasePath, searchFileInfo.DestinationDirectory ?? string.Empty);

            // Each part of the pattern's folder part matches exactly one folder level, so the
            // base directory of a found file is its first baseDirectoryDepth path parts.
            var baseDirectoryDepth = SplitPath(searchFileInfo.Pattern).Length - 1;
            var keptPartsStart = IncludeBaseDirectory ? Math.Max(baseDirectoryDepth - 1, 0) : baseDirectoryDepth;

            foreach (var file in _fileSystemUtils.GetFilesByPattern(searchFileInfo.Pattern, searchFileInfo.SearchOption))
            {
                try
                {
                    var relativePath = Path.Combine(SplitPath(file).Skip(keptPartsStart).ToArray());
                    var targetPath = Path.Combine(destinationDirectory, relativePath);

                    _fileSystemUtils.CreateDirectory(Path.GetDirectoryName(targetPath));
                    if (searchFileInfo.Overwrite)
                    {
                        _fileSystemUtils.DeleteFileIfExists(targetPath);
                    }
                    _fileSystemUtils.CopyFile(file, targetPath);
                    _logger.WriteLog("File \"{0}\" is copied to \"{1}\".", file, targetPath);
                }
                catch (Exception e)
                {
                    // One file that cannot be copied does not stop the others.
                    _logger.WriteError("Unable to collect file \"{0}\": {1}", file, e);
                }
            }
        }

        private static string[] SplitPath(string path)
        {
            return path.Split(PathUtilites.PathSeparators, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
