/*
 * Exports settings with the EXPORT option. With profile support, each profile is exported into its
 * own fresh temporary .txt file, read back as UTF-8, and appended under the profile name to one
 * per-product, per-machine file. Without profile support, a single export goes to a temporary .cfg
 * file, which SaveProgramOutputFile receives together with the final output path.
 */
using System;
using System.IO;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    [IEF.Export(typeof(CommonInterfaces.Module))]
    class AvpComSettingsCollector : AvpComDataCollectionForAllProfiles
    {
        public AvpComSettingsCollector(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        protected override void ExtractDataWithoutProfile(string avpComFileName, string productName)
        {
            // A GUID name gives every export its own temporary file, even when several run at
            // once.
            var tempFilePath = GenerateTempFileWithExtension("cfg");
            var forExportCmdParams = AvpComOption + $" \"{tempFilePath}\"";

            try
            {
                var processStartSettings = new ProcessStartSettings(avpComFileName, forExportCmdParams
                    , CommonConstants.LocalTempPath, TimeSpan.FromSeconds(60));

                // A failure is logged with its message only and is not rethrown.
                _processRunUtils.SaveProgramOutputFile(processStartSettings, tempFilePath, OutputFilePath(productName));
            }
            catch (Exception e)
            {
                _logger.WriteError($"Export avp settings for '{productName}' failed: " + e.Message);
            }
        }

        protected override CommandOutputRequestHelper CreateRequestForProfile(string avpComFileName, string productName, string profileName)
        {
            var tempFilePath = GenerateTempFileWithExtension("txt");
            // A profile line "Task1\tRunning" yields the arguments EXPORT Task1 "<temp>.txt".
            var forExportCmdParams = AvpComOption + " " + ShortProfile(profileName) + $" \"{tempFilePath}\"";

            // The temporary file is the ContentFile, so MakeRequest reads the result from it. The
            // full profile line becomes the header.
            return new CommandOutputRequestHelper(_logger, _processRunUtils, avpComFileName, forExportCmdParams,
                CommonConstants.LocalTempPath, System.Text.Encoding.UTF8, tempFilePath, OutputFilePath(productName),
                profileName);
        }

        protected override string AvpComOption => "EXPORT";

        protected string OutputFilePath(string productName)
        {
            // The file name includes both the product name and the machine name.
            return Path.Combine(LogFileBasePath, "AvpComSettings_" + productName + "_" + Environment.MachineName + ".txt");
        }

        public override string ModuleName => "Collecting the \"avp.com\" settings";

        protected override string BaseDirectory => "Avp Settings";

        private string GenerateTempFileWithExtension(string extension)
        {
            return Path.Combine(CommonConstants.LocalTempPath, Guid.NewGuid() + "." + extension);
        }
    }
}
