/*
 * Finds avp.com executables under the two Program Files folders and reads the text an avp.com
 * command prints to learn which profiles that command accepts. GetAvpComPaths searches both
 * folders once through FindAvpComInDirectory and caches the combined list on the instance.
 * GetAvailableProfilesForAvpCommand runs a command against a given path through
 * CommandOutputRequestHelper and scans the returned text line by line. Logging, process running
 * and file lookup all go through the injected interfaces.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.CommonUtilites.AvpCom
{
    public class AvpComHelper
    {
        public readonly string AvpComName = "avp.com";
        /// <summary>
        /// {0} receives the command text unchanged and case is ignored, so with "scan" both "Usage:
        /// scan [options] &lt;filename&gt;" and "Usage: scan &lt;filename&gt;" match.
        /// </summary>
        private const string UsageWithoutProfilePattern = @"Usage:\s*{0}\s*\[.*\]\s*<filename>|Usage:\s*{0}\s*<filename>";

        /// <summary>
        /// Null until the first GetAvpComPaths call, then holds that call's result for the life of
        /// the instance.
        /// </summary>
        private IEnumerable<string> _avpComPathes;
        private readonly ILogger _logger;
        private readonly IProcessRunUtils _processRunUtils;
        private readonly IFileSystemUtils _filesystemUtils;

        public AvpComHelper(ILogger logger, IProcessRunUtils processRunUtils , IFileSystemUtils fileSystemUtils)
        {
            _logger = logger;
            _processRunUtils = processRunUtils;
            _filesystemUtils = fileSystemUtils;
        }

        public IEnumerable<string> GetAvailableProfilesForAvpCommand(string avpComPath, string command, out bool isSupportedProfiles)
        {
            isSupportedProfiles = true;
            var startToken = false;
            var profiles = new List<string>();
            
            // Only the helper's Content is used afterwards; the local TEMP path and UTF-8 are
            // handed to it for the run.
            var processor = new CommandOutputRequestHelper(_logger, _processRunUtils, avpComPath, command, CommonConstants.LocalTempPath, Encoding.UTF8);
            processor.MakeRequest();
            var resultLines = processor.Content?.Split('\n');
            // Null content means there is nothing to parse, and it is reported as a failure rather
            // than as an empty profile list.
            if (resultLines == null)
            {
                throw new Exception("Failed run AvpCom with command: '"+command+"'");
            }

            foreach (var resultLine in resultLines)
            {
                // Checked on every line, before and after the profile header, so a usage line
                // anywhere in the output clears the flag.
                if (new Regex(string.Format(UsageWithoutProfilePattern, command), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).IsMatch(resultLine))
                {
                    isSupportedProfiles = false;
                }

                // The header line itself is skipped, and every later non-blank line is taken as a
                // profile with no end marker, e.g. "Available profiles:\r", " Full\r", "", "
                // Quick" yields Full and Quick.
                if (resultLine.Contains("Available profiles:"))
                {
                    startToken = true;
                    continue;
                }
                if (!startToken)
                {
                    continue;
                }
                // Splitting on '\n' leaves '\r' at each line end, and Trim removes it along with
                // the indent.
                var profile = resultLine.Trim();
                if (string.IsNullOrEmpty(profile))
                {
                    continue;
                }
                
                profiles.Add(profile);
            }
            
            return profiles;
        }

        /// <summary>
        /// Program Files matches come first, then Program Files (x86); files installed after the
        /// first call are not seen by later calls.
        /// </summary>
        public IEnumerable<string> GetAvpComPaths()
        {
            if (_avpComPathes == null)
            {
                var lst = new List<string>();

                lst.AddRange(FindAvpComInDirectory(CommonConstants.ProgramFiles));
                lst.AddRange(FindAvpComInDirectory(CommonConstants.ProgramFilesX86));

                _avpComPathes = lst;
            }
            return _avpComPathes;
        }

        private IEnumerable<string> FindAvpComInDirectory(string directory)
        {
            try
            {
                _logger.WriteLog("Start searching for \"avp.com\" in \"{0}\".", directory);

                if (Directory.Exists(directory))
                {
                    _logger.WriteLog("The \"{0}\" directory exists.", directory);

                    // With ProgramFiles "C:\Program Files" the pattern is "C:\Program
                    // Files\*\avp.com".
                    string searchPattern = directory + @"\*\" + AvpComName;

                    _logger.WriteLog("Search avp.com pattern: \"{0}\"", searchPattern);

                    var foundFiles = _filesystemUtils.GetFilesByPattern(searchPattern, SearchOption.AllDirectories).ToList();

                    _logger.WriteLog("Founded {0} avp.com files.", foundFiles.Count);

                    return foundFiles;
                }
            }
            catch (Exception ex)
            {
                // Any failure during the search is logged and the folder counts as having no
                // matches, the same result as a missing folder.
                _logger.WriteWarning("Skipped an exception at AvpComHelper.FindAvpComInDirectory: ");
                _logger.WriteLine(ex.ToString(), String.Empty);
            }

            return new List<string>();
        }
    }
}
