/*
 * Scans the top-level subdirectories of a folder chosen by a derived class for NTFS junction
 * points. Each junction is written as a quoted "source" -> "target" line to the module's log file.
 * ExtractData returns quietly on a non-NTFS volume and throws when the folder is missing. It
 * writes the file only when at least one junction was found.
 */
using System;
using SyviTec.IEF;
using SyviTec.Model.CommonInterfaces;
using SyviTec.Model.CommonUtilites;
using SyviTec.Model.CommonUtilites.Logging;
using SyviTec.Model.CommonUtilites.StandardClassesExtensions;
using SyviTec.Model.CommonUtilites.WinApi;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SyviTec.Model.Modules.JunctionPointsCollector
{
	public abstract class NtfsJunctionListCollectorBase : Module
	{
		/// <summary>
		/// Supplied by derived classes and read before any file-system work starts.
		/// </summary>
		protected virtual string SourceDirectory { get; set; }
		protected readonly IFileSystemUtils _fileSystemUtils;

		protected NtfsJunctionListCollectorBase(ILogger logger, IFileSystemUtils fileSystemUtils) : base(logger)
		{
			_fileSystemUtils = fileSystemUtils;
		}

		protected override void ExtractData(Action<int> setProgressValue)
		{
			_logger.WriteLog("Junction points collection is started for the \"" + SourceDirectory + "\" directory. ");

			if (!_fileSystemUtils.IsNtfs(SourceDirectory))
			{
				_logger.WriteLine("Junction points support only for NTFS file system");
				return;
			}

			if (!Directory.Exists(SourceDirectory))
				throw new DirectoryNotFoundException("Directory " + SourceDirectory + " not found!");


			var junctionList = new List<string>();

			// Only direct children are checked, so junctions deeper in the tree are not visited.
			var pathes = Directory.GetDirectories(SourceDirectory);
			if (!pathes.Any())
				return;
			var progressValue = 0m;
			// Each directory's share of 100, e.g. 8 directories give 12.5 each. Progress moves
			// only when a junction is found, so it ends below 100 when some directories are
			// ordinary.
			var progressChange = new decimal(100) / pathes.Count();
			foreach (var currentPath in pathes)
			{
				_logger.WriteDebug("Check for exists directory \"" + currentPath + "\"");
				try
				{
					if (JunctionPoint.Exists(currentPath))
					{
						_logger.WriteLog("\"" + currentPath + "\" is Junction Point ");
						var targetPath = JunctionPoint.GetTarget(currentPath);
						_logger.WriteLog("\"" + currentPath + "\" targeted to \"" + targetPath + "\" ");
						junctionList.Add(" \"" + currentPath + "\" -> \"" + targetPath + "\"");
						setProgressValue(Convert.ToInt32(progressValue += progressChange));
					}
				}
				catch (IOException e)
				{
					// An IOException on one path is logged and the scan continues, while other
					// exceptions leave ExtractData.
					_logger.WriteDebug("Can't check for xist path \"" + currentPath + "\" because of an exception:\n" + e);
				}
			}
			if (junctionList.Any())
			{
				File.WriteAllLines(LogFilePath, junctionList.ToArray());
				_logger.WriteLog("Junction points list is written to the \"" + LogFilePath + "\" file.");
			}
			_logger.WriteLog("Execution of NtfsJunctionListCollectorBase::ExtractData for \"" + SourceDirectory + "\" directory is complete.");
		}
	}
}
