/*
 * Base module that finds executable paths through AvpComHelper and calls the subclass's
 * ExecuteAvpCommand for each one. The parent directory name is passed as the product name.
 * Progress goes to 20 after the lookup, and the remaining 80 is split evenly across the paths. A
 * failure on one path is logged, and the loop moves on to the next.
 */
using System;
using System.Linq;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.AvpCom;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.Exceptions;

namespace SyviTec.Model.Modules.AvpComModules
{
    public abstract class AvpComDataExtractor : CommonInterfaces.Module
    {
        protected readonly IProcessRunUtils _processRunUtils;
        protected readonly IFileSystemUtils _filesystemUtils;

        protected abstract void ExecuteAvpCommand(string avpComFileName, string productName);

        protected AvpComDataExtractor(ILogger logger, IProcessRunUtils processRunUtils, IFileSystemUtils fileSystemUtils) : base(logger)
        {
            _processRunUtils = processRunUtils;
            _filesystemUtils = fileSystemUtils;
        }

        protected override void ExtractData(Action<int> setProgressValue)
        {
            setProgressValue(0);

            var avpComHelper = new AvpComHelper(_logger, _processRunUtils, _filesystemUtils);
            var avpComPaths = avpComHelper.GetAvpComPaths().ToList();
            
            setProgressValue(20);

            if (!avpComPaths.Any())
            {
                _logger.WriteLog("The \"avp.com\" file is not found.");
                // With no paths found, the method returns with progress left at 20.
                return;
            }

            // Decimal keeps the shares exact enough that the last step lands on 80. With 3 paths,
            // Convert.ToInt32 reports 27, 53 and 80.
            decimal percentPart = 80m / avpComPaths.Count();
            decimal progresValue = 20;

            foreach (var avpComFileName in avpComPaths)
            {
                _logger.WriteLog("Current avp.com file is \"" + avpComFileName + "\"");
                try
                {
                    // The product name is the name of the directory that contains the executable.
                    var productName = System.IO.Directory.GetParent(avpComFileName).Name;
                    ExecuteAvpCommand(avpComFileName, productName);
                }
                catch (Exception e)
                {
                    _logger.WriteError($"ExecuteAvpCommand for \"{avpComFileName}\" failed: {e}");
                }

                // Progress still advances when the command for this path threw.
                setProgressValue(System.Convert.ToInt32(progresValue += percentPart));
            }
        }
    }
}
