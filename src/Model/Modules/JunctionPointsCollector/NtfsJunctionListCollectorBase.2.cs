using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.WinApi;

namespace SyviTec.Model.Modules.JunctionPointsCollector
{
    public abstract class NtfsJunctionListCollectorBase : Module
    {
        protected readonly IFileSystemUtils _fileSystemUtils;

        protected virtual string SourceDirectory { get; set; }

        protected NtfsJunctionListCollectorBase(ILogger logger, IFileSystemUtils fileSystemUtils)
            : base(logger)
        {
            _fileSystemUtils = fileSystemUtils;
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            _logger.WriteLog("Junction points collection is started for the \"" + SourceDirectory + "\" directory. ");

            // The NTFS check comes before the existence check, so a non-NTFS volume only logs and
            // returns while a missing folder throws.
            if (!_fileSystemUtils.IsNtfs(SourceDirectory))
            {
                _logger.WriteLine("Junction points support only for NTFS file system");
                return;
            }
            if (!Directory.Exists(SourceDirectory))
            {
                throw new DirectoryNotFoundException("Directory " + SourceDirectory + " not found!");
            }

            var targetDirectories = new List<string>();
            string[] subDirectories = Directory.GetDirectories(SourceDirectory);
            // An empty folder returns without writing a log file.
            if (!subDirectories.Any())
                return;

            // Progress only moves for junctions, so it reaches 100 only if every subdirectory is a
            // junction.
            decimal oneNodeProgress = 100/(decimal)subDirectories.Count();
            decimal currentProgress = 0;
            foreach (string directory in subDirectories)
            {
                _logger.WriteDebug("Check for exists directory \"" + directory + "\"");
                try
                {
                    if (JunctionPoint.Exists(directory))
                    {
                        _logger.WriteLog("\"" + directory + "\" is Junction Point ");
                        var targetPath = JunctionPoint.GetTarget(directory);
                        _logger.WriteLog("\"" + directory + "\" targeted to \"" + targetPath + "\" ");
                        targetDirectories.Add(" \"" + directory + "\" -> \"" + targetPath + "\"");
                        setProgressValue(Convert.ToInt32(currentProgress += oneNodeProgress));
                    }
                }
                catch (IOException e)
                {
                    _logger.WriteDebug("Can't check for xist path \"" + directory + "\" because of an exception:\n" + e);
                }
            }

            if (targetDirectories.Any())
            {
                // The file is written only when at least one junction was found, and it replaces
                // any earlier content.
                File.WriteAllLines(LogFilePath, targetDirectories.ToArray());
                _logger.WriteLog("Junction points list is written to the \"" + LogFilePath + "\" file.");
            }

            _logger.WriteLog("Execution of NtfsJunctionListCollectorBase::ExtractData for \"" + SourceDirectory +
                             "\" directory is complete.");
        }
    }
}
