/*
 * Legacy report collection, which takes a Func<bool> for cancelling its wait, plus zip packing and
 * 7z unpacking.
 */
using System;

namespace SyviTec.Model.CommonUtilites
{
	public interface IOldGsiHelper
	{
		void CollectReport(string destinationDir, Func<bool> waitCancelProvider);

		void PackZipArchive(string srcDirectory, string destArchivePath);

		void UnPack7zArchive(string archiveFileName, string destDirectory);
	}
}
