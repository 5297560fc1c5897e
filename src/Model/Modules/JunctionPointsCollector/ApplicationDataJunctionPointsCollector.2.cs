using System;
using System.IO;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using Environment = System.Environment;

namespace SyviTec.Model.Modules.JunctionPointsCollector
{
    [Export(typeof(Module))]
    public class ApplicationDataJunctionPointsCollector : NtfsJunctionListCollectorBase
    {
        protected override string SourceDirectory
        {
            get { return CommonConstants.CommonApplicationData; }
        }

        public ApplicationDataJunctionPointsCollector(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger, fileSystemUtils) { }

        public override string LogFileName
        {
            // Unlike most modules, this one returns a full path built from LogFileBasePath, not a
            // bare file name.
            get { return Path.Combine(LogFileBasePath, "Junction_ProgramData_" + CommonConstants.ComputerName + ".txt"); }
        }

        public override string ModuleName
        {
            get { return "Collecting NTFS junction points from Application Data"; }
        }
    }
}
