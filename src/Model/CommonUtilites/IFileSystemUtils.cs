/*
 * Groups the file-system operations the tool relies on. These cover existence checks, directory
 * creation and forced deletion, and file searches by mask or pattern. They also cover NTFS
 * detection, access-right and hidden-attribute changes, and copy, move and delete helpers.
 */
using System.Collections.Generic;
using System.IO;

namespace SyviTec.Model.CommonUtilites
{
	public interface IFileSystemUtils
	{
		bool IsDirectoryExists(string directoryPath);

		bool IsFileExists(string filePath);

		DirectoryInfo CreateDirectory(string path);

		void ForceDeleteDirectory(DirectoryInfo directory);

		void ForceDeleteDirectoryContent(DirectoryInfo directory);

		IEnumerable<string> GetFilesInDirectoryWithMask(string directory, string mask, SearchOption searchOption);

		/// <summary>
		/// Searches only the top directory unless another SearchOption is passed.
		/// </summary>
		IEnumerable<string> GetFilesByPattern(string pattern, SearchOption searchOption = SearchOption.TopDirectoryOnly);

		bool IsNtfs(string directoryPath);

		IEnumerable<string> SearchSubLevelFolders(string baseFolder, string folderPattern, uint subLevel);

		void SetFullAccessRightsForEveryone(string dirrectoryPath);

		void SetFileHidden(FileSystemInfo fileSystemInfo);

		bool TryDeleteDirectory(string path);

		bool TryDeleteDirectoryContent(string path);

		void TryDeleteFile(string filePath);

		void DeleteFileIfExists(string fileName);

		void TestFileAccessibleForWrite(string filePath);

		void CopyFile(string from, string to);

		void MoveFile(string from, string to);
	}
}
