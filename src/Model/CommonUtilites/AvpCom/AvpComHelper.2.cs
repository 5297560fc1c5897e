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
        private IEnumerable<string> _avpComPathes;
        /// <summary>
        /// The command name is inserted into the pattern unescaped, so regex special characters in
        /// it change the match.
        /// </summary>
        private const string UsageWithoutProfilePattern = "Usage:\\s*{0}\\s*<filename>";
        private readonly ILogger _logger;
        private readonly IProcessRunUtils _processRunUtils;
        private readonly IFileSystemUtils _filesystemUtils;

        public AvpComHelper(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils)
        {
            _logger = logger;
            _processRunUtils = processRunUtils;
            _filesystemUtils = fileSystemUtils;
        }

        /// <summary>
        /// Parses the console tool's help output, where every non-blank line after the "Available
        /// profiles:" header is taken as a profile name.
        /// </summary>
        public IEnumerable<string> GetAvailableProfilesForAvpCommand(string avpComPath, string command, out bool isSupportedProfiles)
        {
            isSupportedProfiles = true;
            bool isProfilesHeaderEntered = false;

            var profiles = new List<string>();
            var runner = new CommandOutputRequestHelper(_logger, _processRunUtils, avpComPath, command, CommonConstants.LocalTempPath, Encoding.UTF8);
            runner.MakeRequest();
            // Output is split on LF only; any CR is removed later by Trim.
            var rawtOutput = runner.Content?.Split('\n');
            if (rawtOutput == null)
            {
                throw new Exception($"Failed run AvpCom with command: '{command}'");
            }
            foreach (var line in rawtOutput)
            {
                // A usage line without a profile argument marks the command as not taking
                // profiles, while lines already collected are kept.
                bool containsCommandUsage = new Regex(string.Format(UsageWithoutProfilePattern, command), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant).IsMatch(line);
                if (containsCommandUsage)
                {
                    isSupportedProfiles = false;
                }
                if (line.Contains("Available profiles:"))
                {
                    isProfilesHeaderEntered = true;
                }
                else if (isProfilesHeaderEntered)
                {
                    var value = line.Trim();
                    if (!string.IsNullOrEmpty(value))
                    {
                        profiles.Add(line.Trim());
                    }
                }
            }
            return profiles;
        
        }

        /// <summary>
        /// The search runs once; later calls return the cached list even if it is empty.
        /// </summary>
        public IEnumerable<string> GetAvpComPaths()
        {
            if (_avpComPathes == null)
            {
                var result = new List<string>();
                result.AddRange(FindAvpComInDirectory(CommonConstants.ProgramFiles));
                result.AddRange(FindAvpComInDirectory(CommonConstants.ProgramFilesX86));
                _avpComPathes = result;
            }

            return _avpComPathes;
        }

        /// <summary>
        /// Any search error is logged and gives an empty list, so one bad directory does not stop
        /// the other.
        /// </summary>
        private IEnumerable<string> FindAvpComInDirectory(string directory)
        {
            try
            {
                _logger.WriteLog("Start searching for \"avp.com\" in \"{0}\".", directory);

                if (Directory.Exists(directory))
                {
                    _logger.WriteLog("The \"{0}\" directory exists.", directory);

                    // The wildcard lies between the directory and the file name, so the tool is
                    // searched only below subfolders, never in the root itself.
                    var searchPattern = directory + "\\*\\" + AvpComName;

                    _logger.WriteLog("Search avp.com pattern: \"{0}\"", searchPattern);

                    var avpCom = _filesystemUtils.GetFilesByPattern(searchPattern, SearchOption.AllDirectories)
                        .ToList();

                    _logger.WriteLog("Founded {0} avp.com files.", avpCom.Count);

                    return avpCom;
                }
            }
            catch (Exception e)
            {
                _logger.WriteWarning("Skipped an exception at AvpComHelper.FindAvpComInDirectory: ");
                _logger.WriteLine(e.ToString(), string.Empty);
            }

            return new List<string>();
        }
    }
}
