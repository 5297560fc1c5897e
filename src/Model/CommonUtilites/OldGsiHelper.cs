/*
 * Drives GetSystemInfo.exe, expected beside the current executable assembly, through command-line
 * switches. It can collect a report, pack a folder into a zip, or unpack a 7z archive. Each call
 * builds the switch string, starts the tool through IProcessRunUtils and waits up to twenty
 * minutes for it. Only CollectReport passes a cancellation provider to that wait.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using CommonUtilites.Logging;

    public class OldGsiHelper : IOldGsiHelper
    {
        private readonly IProcessRunUtils _processRunUtils;
        private readonly ILogger _logger;
        private readonly string _oldGsiExePath;

        private const string GsiExeName = "GetSystemInfo.exe";
        public OldGsiHelper(IMgsiEnvironment gsiEnvironment, IProcessRunUtils processRunUtils, ILogger logger)
        {
            _processRunUtils = processRunUtils;
            _logger = logger;

            _oldGsiExePath = Path.Combine(gsiEnvironment.CurrentExecutableAssemblyPath, GsiExeName);
            _logger.WriteLog("The old version of\u00A0Get\u00A0System\u00A0Information\u00A0PE\u00A0is extracted\u00A0at\u00A0path:\u00A0\"{0}\"", _oldGsiExePath);
        }

        public void CollectReport(string destinationDir, Func<bool> waitCancelProvider)
        {
            var arguments = $"/EULA=1 /qn /l=3 /path=\"{destinationDir}\"";
            _logger.WriteLog("Old Get System Info arguments: \"{0}\"", destinationDir);
            if (!File.Exists(_oldGsiExePath))
            {
                _logger.WriteError("GetSystemInfo file not exists.");
            }
            var processStartInfo = new ProcessStartInfo(_oldGsiExePath, arguments);
            _processRunUtils.StartProcessAndWaitForExit(processStartInfo, waitCancelProvider, TimeSpan.FromMinutes(20));
        }

        public void PackZipArchive(string srcDirectory, string destArchivePath)
        {
            // Full paths make the arguments independent of the tool's working directory. The
            // wildcard after the source path names the files inside that folder.
            var arguments = $"/pack /format=zip /filesToPacking=\"{Path.GetFullPath(srcDirectory)}\\*\" /archivePath=\"{Path.GetFullPath(destArchivePath)}\"";
            _processRunUtils.StartProcessAndWaitForExit(_oldGsiExePath, arguments, TimeSpan.FromMinutes(20));
        }

        public void UnPack7zArchive(string archiveFileName, string destDirectory)
        {
            var arguments = $"/unpack /format=7z /destinationPath=\"{destDirectory}\" /archivePath=\"{archiveFileName}\"";
            // The destination is created before the tool runs. CreateDirectory does nothing when
            // it already exists.
            Directory.CreateDirectory(destDirectory);
            _processRunUtils.StartProcessAndWaitForExit(_oldGsiExePath, arguments, TimeSpan.FromMinutes(20));
        }
    }
}
