/*
 * Turns a requested report path into an absolute .zip file path. When parts are missing it
 * generates a file name and uses the current user's desktop folder. NormalizeReportFileName is the
 * only public entry. An empty request gets a generated name on the desktop. Any other request
 * first has its name completed by CorrectReportFileNameIfNeed and is then anchored to a base
 * directory by GetRootedOutputPath.
 */
using System;
using System.Globalization;
using System.IO;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;

namespace SyviTec
{
    public static class CommonUtilites
    {
        /// <summary>
        /// Combines the desktop folder with a freshly generated name. The name embeds the current
        /// time, so two calls can return different paths.
        /// </summary>
        private static string CreateLogsArchivePath(string ext)
        {
            var ReportFileName = CreateGsiLogName(ext);

            var defaultArchivePath = GetDefaultArchivePath();

            return Path.Combine(defaultArchivePath, ReportFileName);
        }

        public static string NormalizeReportFileName(string outputPath, string baseDirrectory)
        {
            if (string.IsNullOrEmpty(outputPath))
            {
                outputPath = CreateLogsArchivePath(DefaultReportExtension);
            }
            else
            {
                outputPath = CorrectReportFileNameIfNeed(outputPath);
                // This runs after the correction, so a relative path has already received its .zip
                // suffix before it is joined to baseDirrectory.
                outputPath = GetRootedOutputPath(outputPath, baseDirrectory);
            }

            return outputPath;
        }

        private static string GetDefaultArchivePath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        }


        private static string CreateGsiLogName(string ext)
        {
            var dateTotString = DateTime.Now.ToString(CultureInfo.InvariantCulture);

            // The parts are joined with underscores, giving GSI6_<machine>_<user>_<timestamp>. The
            // invariant timestamp has the form MM/dd/yyyy HH:mm:ss, and after the replacements it
            // becomes MM_dd_yyyy_HH_mm_ss, which holds no path separators.
            var journalFileName = string.Join("_", new[]
                                                        {
                                                            "GSI6", 
                                                            Environment.MachineName,
                                                            Environment.UserName,
                                                            dateTotString.Replace(':', '_')
                                                                         .Replace('/', '_')
                                                                         .Replace(' ', '_')
                                                        });
            // An extension without a leading dot gets one, so "zip" and ".zip" both produce
            // ".zip".
            if (!ext.StartsWith(".")) ext = "." + ext;
            journalFileName += ext;

            return journalFileName;
        }

        private static string GetRootedOutputPath(string outputPath, string baseDirrectory)
        {
            if (!Path.IsPathRooted(outputPath))
            {
                if (!string.IsNullOrEmpty(baseDirrectory))
                {
                    return Path.Combine(baseDirrectory, outputPath);
                }
                else
                    return CreateLogsArchivePath(DefaultReportExtension);
            }
            return outputPath;
        }

        private static string DefaultReportExtension = ".zip";

        private static string CorrectReportFileNameIfNeed(string fullFileName)
        {
            PathUtilites.GetFilePathAndNameUnsafe(fullFileName, out var extractedPath, out var extractedName, out var sep);

            if (string.IsNullOrEmpty(extractedName))
            {
                extractedName = CreateGsiLogName(DefaultReportExtension);
            }

            if (string.IsNullOrEmpty(extractedPath))
            {
                extractedPath = GetDefaultArchivePath();
            }

            // EndsWith compares case-sensitively, so "a.ZIP" becomes "a.ZIP.zip".
            if (!extractedName.EndsWith(DefaultReportExtension))
            {
                extractedName += DefaultReportExtension;
            }

            // The parts are rejoined with the separator that the split reported, rather than with
            // Path.Combine.
            var correctedFullFileName = extractedPath + sep + extractedName;

            return correctedFullFileName;
        }
    }
}
