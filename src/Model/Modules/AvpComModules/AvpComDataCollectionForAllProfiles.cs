/*
 * Base for modules that run one command option against every profile reported by AvpComHelper.
 * When the option supports profiles, the class builds one request per profile, runs them all in
 * parallel, waits for all of them, and appends each result under a separator and its profile
 * header. When profiles are not supported, the subclass's ExtractDataWithoutProfile handles the
 * executable instead. Subclasses supply the option text, the per-profile request and that
 * fallback.
 */
using System;
using System.Linq;
using SyviTec.Model.Exceptions;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.AvpCom;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    public abstract class AvpComDataCollectionForAllProfiles : AvpComDataExtractor
    {
        protected abstract string AvpComOption { get; }

        protected abstract void ExtractDataWithoutProfile(string avpComFileName, string productName);

        protected abstract CommandOutputRequestHelper CreateRequestForProfile(string avpComFileName, string productName, string profileName);

        protected AvpComDataCollectionForAllProfiles(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        protected override void ExecuteAvpCommand(string avpComFileName, string productName)
        {
            var avpComHelper = new AvpComHelper(_logger, _processRunUtils, _filesystemUtils);
            // The out flag chooses the branch; the profile list is used only when it is true.
            var profiles = avpComHelper.GetAvailableProfilesForAvpCommand(avpComFileName, AvpComOption, out bool isSupportedProfiles);

            if (isSupportedProfiles)
            {
                // ToList keeps one set of request objects. Re-enumerating the Select would create
                // new, unstarted requests for each later loop.
                var requests = profiles.Select(profile => CreateRequestForProfile(avpComFileName, productName, profile)).ToList();

                foreach (var req in requests)
                {
                    req.StartRequestInThread();
                }

                // Every request finishes before any is written, so results appear in profile order
                // rather than completion order.
                foreach (var req in requests)
                {
                    req.Join();
                }

                foreach (var req in requests)
                {
                    // No file is passed, so each request appends to its own OutputFile.
                    req.AppendOutputToFile(addSeparationLine: true, addHeader: true);
                }
            }
            else
            {
                ExtractDataWithoutProfile(avpComFileName, productName);
            }
        }

        /// <summary>
        /// Returns the text before the first space or tab, whichever comes first. "Task1\tRunning"
        /// gives "Task1", "a b\tc" gives "a", and a string with neither character comes back whole.
        /// </summary>
        protected string ShortProfile(string profile)
        {
            var spaceIndex = profile.IndexOf(' ');
            var tabIndex = profile.IndexOf('\t');

            if (tabIndex != -1 && (spaceIndex == -1 || tabIndex < spaceIndex))
            {
                return profile.Substring(0, tabIndex);
            }

            return spaceIndex == -1 ? profile : profile.Substring(0, spaceIndex);
        }
    }
}
