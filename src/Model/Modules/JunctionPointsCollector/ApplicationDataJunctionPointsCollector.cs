/*
 * Points the base class's NTFS junction-point scan at the common application data folder. It names
 * the result file Junction_ProgramData_ followed by the computer name, placed inside the module's
 * base log folder.
 */
using SyviTec.IEF;
using System.IO;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;

namespace SyviTec.Model.Modules.JunctionPointsCollector
{
	[Export(typeof (Module))]
	public class ApplicationDataJunctionPointsCollector : NtfsJunctionListCollectorBase
	{
		protected override string SourceDirectory => CommonConstants.CommonApplicationData;

		public ApplicationDataJunctionPointsCollector(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger, fileSystemUtils)
		{
		}

		public override string LogFileName => Path.Combine(LogFileBasePath, "Junction_ProgramData_" + CommonConstants.ComputerName + ".txt");

		public override string ModuleName => "Collecting NTFS junction points from Application Data";
	}
}
