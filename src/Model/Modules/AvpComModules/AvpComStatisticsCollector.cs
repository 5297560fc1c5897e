/*
 * Collects statistics with the STATISTICS option. Each run's standard output is read as UTF-8 and
 * appended to one file per product and machine, with a header per profile when profiles are
 * supported. Otherwise a single run is made without a profile.
 */
using System;
using System.IO;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.AvpComModules
{
    [IEF.Export(typeof(CommonInterfaces.Module))]
    public class AvpComStatisticsCollector : AvpComDataCollectionForAllProfiles
    {
        public AvpComStatisticsCollector(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) 
            : base(logger, processRunUtils, fileSystemUtils)
        {
        }

        protected override void ExtractDataWithoutProfile(string avpComFileName, string productName)
        {
            // An empty profile makes ShortProfile return "", so the arguments are "STATISTICS "
            // and the header is empty.
            var exportHelper = CreateRequestForProfile(avpComFileName, productName, string.Empty);
            // Runs synchronously on the calling thread with the default 60-second timeout.
            exportHelper.MakeRequest();
            exportHelper.AppendOutputToFile(addSeparationLine: false, addHeader: false);
        }

        protected override CommandOutputRequestHelper CreateRequestForProfile(string avpComFileName, string productName, string profileName)
        {
            // No content file is passed, so the output comes from standard output.
            return new CommandOutputRequestHelper(_logger, _processRunUtils, avpComFileName, AvpComOption + " " + ShortProfile(profileName),
                    CommonConstants.LocalTempPath, System.Text.Encoding.UTF8, outputFile: OutputFilePath(productName), header: profileName);

        }

        protected override string AvpComOption => "STATISTICS";

        protected string OutputFilePath(string productName)
        {
            return Path.Combine(LogFileBasePath, "TaskStatistics_" + productName + "_" + Environment.MachineName + ".txt");
        }

        public override string ModuleName => "Collecting the \"avp.com\" task statistics";
        protected override string BaseDirectory => "Avp Task Statistic";

    }
}
