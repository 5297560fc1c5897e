/*
 * Turns the collected report directory into a zip archive. PrepareToWriteReport is meant to run
 * before collection: it removes an old report and checks that the target can be written.
 * CreateReportArchive then checks that the directory exists, logs its contents, and appends ".txt"
 * to files whose extension is on the blocked list. Finally it zips the directory through the
 * helper. A failure in the zip step is wrapped in CannotCreateArchiveException, with the original
 * exception kept as the inner one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Exceptions;

namespace SyviTec.Model
{
    internal class GsiReportPacker : IGsiReportPacker
    {
        private readonly IFileSystemUtils _fileSystemUtils;
        private readonly ILogger _logger;
        private readonly IOldGsiHelper _oldGsiHelper;
        /// <summary>
        /// Only the text after the asterisk is used, as a case-insensitive suffix. For example,
        /// "setup.exe" matches ".EXE" and becomes "setup.exe.txt", which matches no pattern, so the
        /// file is not renamed twice.
        /// </summary>
        private readonly IEnumerable<string> _prohibitedFileTypesInArchive = new[]
        {
            "*.ACTION",
            "*.APK",
            "*.APP",
            "*.BAT",
            "*.CMD",
            "*.COM",
            "*.COMMAND",
            "*.CPL",
            "*.CSH",
            "*.EXE",
            "*.GADGET",
            "*.INF1",
            "*.INS",
            "*.INX",
            "*.IPA",
            "*.ISU",
            "*.JOB",
            "*.JS",
            "*.JSE",
            "*.KSH",
            "*.LNK",
            "*.MSC",
            "*.MSI",
            "*.MSP",
            "*.MST",
            "*.OSX",
            "*.OUT",
            "*.PAF",
            "*.PIF",
            "*.PS1",
            "*.REG",
            "*.RGS",
            "*.RUN",
            "*.SCT",
            "*.SH",
            "*.SHB",
            "*.SHS",
            "*.U3P",
            "*.VB",
            "*.VBE",
            "*.VBS",
            "*.VBSCRIPT",
            "*.WORKFLOW",
            "*.WS",
            "*.WSF",
        };

        public GsiReportPacker(
            IFileSystemUtils fileSystemUtils,
            IOldGsiHelper oldGsiHelper,
            ILogger logger
        )
        {
            _logger = logger;
            _fileSystemUtils = fileSystemUtils;
            _oldGsiHelper = oldGsiHelper;
        }

        /// <summary>
        /// The delete runs first, so the write check is made against a path that no longer holds
        /// the old report.
        /// </summary>
        public void PrepareToWriteReport(string reportPath)
        {
            _fileSystemUtils.DeleteFileIfExists(reportPath);
            _fileSystemUtils.TestFileAccessibleForWrite(reportPath);
        }

        /// <summary>
        /// A missing directory throws before anything is logged or renamed.
        /// </summary>
        public void CreateReportArchive(string reportsDirectory, string reportPath)
        {
            if(!_fileSystemUtils.IsDirectoryExists(reportsDirectory))
            {
                throw new DirectoryNotFoundException("The \"" + reportsDirectory + "\" directory was not found.");
            }
            LogTempDirectoryContent(reportsDirectory);
            RenameFilesOfProhibitedTypes(reportsDirectory);
            _logger.WriteLog(@"Starting create archived report on path: " + reportPath);
            PackReportFilesToZipArchive(reportsDirectory, reportPath);
        }

        /// <summary>
        /// Every failure here is swallowed, so listing problems never stop archiving. A failure
        /// partway through leaves a partial list without the closing separator.
        /// </summary>
        private void LogTempDirectoryContent(string directoryPath)
        {
            try
            {
                var fileIneLines = _fileSystemUtils.GetFilesByPattern(Path.Combine(directoryPath, "*"), SearchOption.AllDirectories);
                _logger.WriteSeparator();
                _logger.WriteDebug("Collected files:");
                _logger.WriteSeparator();
                foreach(var file in fileIneLines)
                {
                    _logger.WriteLine(file);
                }
                _logger.WriteSeparator();
            }
            catch
            {
            }
        }

        private void PackReportFilesToZipArchive(string reportsDirectory, string destArchivePath)
        {
            try
            {
                // The destination is made absolute against the current working directory before it
                // is handed to the helper.
                _oldGsiHelper.PackZipArchive(reportsDirectory, Path.GetFullPath(destArchivePath));
            }
            catch(Exception ex)
            {
                throw new CannotCreateArchiveException(
                        string.Format("Cannot create the \"{0}\" archive", destArchivePath), ex);
            }
        }

        /// <summary>
        /// Copies the logger's file into the report directory under the same file name. Because of
        /// the Conditional attribute, calls to this method are compiled only when LOGGING is
        /// defined.
        /// </summary>
        [System.Diagnostics.Conditional("LOGGING")]
        private void AddServiceLogToReport(string reportsDirectory)
        {
            var copiedFile = Path.GetFileName(_logger.FilePath);
            if(copiedFile != null)
            {
                var filePath = Path.Combine(reportsDirectory, copiedFile);
                _fileSystemUtils.CopyFile(_logger.FilePath, filePath);
            }
        }

        /// <summary>
        /// The whole directory tree is enumerated again for each pattern, so every nested file is
        /// checked against every blocked extension.
        /// </summary>
        private void RenameFilesOfProhibitedTypes(string reportsDirectory)
        {
            foreach(var prohibitedTypePattern in _prohibitedFileTypesInArchive)
            {
                // The extension is compared ignoring case, as Windows file masks do; Mono's are
                // case-sensitive.
                var files = _fileSystemUtils.GetFilesInDirectoryWithMask(reportsDirectory,
                        "*", SearchOption.AllDirectories)
                        .Where(file => file.EndsWith(prohibitedTypePattern.Substring(1), StringComparison.OrdinalIgnoreCase));
                foreach(var file in files)
                {
                    string newFileName = file + ".txt";
                    _fileSystemUtils.MoveFile(file, newFileName);
                    _logger.WriteDebug("File \"{0}\" was renamed to \"{1}\"", file, newFileName);
                }
            }
        }
    }
}
