using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.FilesVersionsExtractionModules
{
    /// <summary>
    /// Finds the files matching every pattern in every search path (paths may hold wildcards for
    /// folders) and writes one "file -> version: x" line per file into LogFilePath.
    /// </summary>
    public abstract class ProductModulesVersionsExtractorBase : Module
    {
        protected readonly IFileSystemUtils _fileSystemUtils;

        protected ProductModulesVersionsExtractorBase(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger)
        {
            _fileSystemUtils = fileSystemUtils;
        }

        protected abstract IEnumerable<string> FilesSearchPathes { get; }

        protected abstract IEnumerable<string> FilesSearchPatterns { get; }

        protected virtual SearchOption FilesSearchOptions => SearchOption.TopDirectoryOnly;

        protected virtual string GetVersionForFile(string file)
        {
            return FileVersionInfo.GetVersionInfo(file).FileVersion;
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);

            // A file matched by two patterns is listed once.
            var files = FilesSearchPathes
                .SelectMany(path => FilesSearchPatterns.SelectMany(pattern =>
                    _fileSystemUtils.GetFilesByPattern(Path.Combine(path, pattern), FilesSearchOptions)))
                .Distinct()
                .ToList();
            _logger.WriteLog("{0} file(s) found for version extraction.", files.Count);

            var progressValue = 0m;
            var progressChange = files.Count > 0 ? 100m / files.Count : 0;
            foreach (var file in files)
            {
                try
                {
                    var version = GetVersionForFile(file);
                    File.AppendAllText(LogFilePath, file + " -> version: " + version + Environment.NewLine);
                }
                catch (Exception e)
                {
                    // A file whose version cannot be read is logged, and the others are still listed.
                    _logger.WriteError("Unable to get version of file \"{0}\": {1}", file, e);
                }
                setProgressValue(Convert.ToInt32(progressValue += progressChange));
            }
            setProgressValue(100);
        }
    }
}
