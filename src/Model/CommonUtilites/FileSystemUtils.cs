/*
 * Wraps file and directory operations behind IFileSystemUtils and logs through the injected
 * ILogger. Deletion comes in layers. The Force methods recurse and throw on the first failure, the
 * Try wrappers turn any exception into a logged false, and TryDeleteFile retries with a pause
 * between attempts. GetFilesByPattern splits a path pattern into a directory part and a file part.
 * It expands wildcards in each directory segment recursively, then searches every matching
 * directory for files. The other members check a drive's file system, grant access rights, probe
 * whether a path can be written, or pass straight through to System.IO.
 */
namespace SyviTec.Model.CommonUtilites
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Security.Principal;
    using System.Threading;
    using CommonUtilites.Logging;
    using StandardClassesExtensions;

    internal class FileSystemUtils: IFileSystemUtils
    {
        /// <summary>
        /// With the one-second interval below, a file that stays locked costs five attempts and
        /// about five seconds of sleeping before TryDeleteFile gives up.
        /// </summary>
        private const int MaxAttemptToDeleteFileCount = 5;
        private static readonly TimeSpan DeleteFileAttempPollingInterval = TimeSpan.FromSeconds(1);
        private readonly ILogger _logger;

        public FileSystemUtils(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Any exception, including one for a missing directory, is logged at debug level and
        /// reported as false. Files deleted before the failure stay deleted.
        /// </summary>
        public bool TryDeleteDirectory(string path)
        {
            try
            {
                ForceDeleteDirectory(new DirectoryInfo(path));
                return true;
            }
            catch (Exception e)
            {
                _logger.WriteDebug("Folder {0} is not deleted, because an exception occurred:\n {1}", path, e);
                return false;
            }
        }
        /// <summary>
        /// Same contract as TryDeleteDirectory, but the directory itself is kept.
        /// </summary>
        public bool TryDeleteDirectoryContent(string path)
        {
            try
            {
                ForceDeleteDirectoryContent(new DirectoryInfo(path));
                return true;
            }
            catch (Exception e)
            {
                _logger.WriteDebug("Folder {0} is not cleared, because an exception occurred:\n {1}", path, e);
                return false;
            }
        }

        /// <summary>
        /// The directory is emptied first because DirectoryInfo.Delete without the recursive flag
        /// throws on a non-empty directory.
        /// </summary>
        public void ForceDeleteDirectory(DirectoryInfo directory)
        {
            ForceDeleteDirectoryContent(directory);
            directory.Delete();
        }

        /// <summary>
        /// Works depth-first: files at this level go first, then each subdirectory is emptied and
        /// removed. The first exception stops the walk and propagates, and everything not yet
        /// reached stays in place.
        /// </summary>
        public void ForceDeleteDirectoryContent(DirectoryInfo directory)
        {
            foreach (var file in directory.GetFiles())
            {
                // Clearing the read-only flag lets Delete succeed on read-only files, which it
                // otherwise refuses. Directory attributes are not touched.
                file.IsReadOnly = false;
                file.Delete();
            }

            foreach (var sourceSubDirectory in directory.GetDirectories())
            {
                ForceDeleteDirectory(sourceSubDirectory);
            }
        }

        /// <summary>
        /// A missing file returns at once without logging. Attempts are numbered 0 to 4 in the log.
        /// After the fifth failure the method returns without raising anything, and the file is
        /// left in place.
        /// </summary>
        public void TryDeleteFile(string filePath)
        {
            if (!File.Exists(filePath)) return;

            for (var i = 0; i < MaxAttemptToDeleteFileCount; i++)
            {
                try
                {
                    File.Delete(filePath);
                    _logger.WriteLog("File \"{0}\" is deleted.", filePath);
                }
                catch (Exception e)
                {
                    _logger.WriteSeparator();
                    _logger.WriteLog("Attempt {1} to delete file {0} failed with exception {2}", filePath, i, e);
                    _logger.WriteSeparator();
                    Thread.Sleep(DeleteFileAttempPollingInterval);
                    continue;
                }
                // Reached only after a successful delete, and it ends the retry loop.
                break;
            }
        }

        /// <summary>
        /// Path.GetPathRoot gives an empty string for a relative path, which leads to the throw
        /// below. The comparison is ordinal and case-sensitive.
        /// </summary>
        private bool CheckFileSystem(string directory, string fileSystem)
        {
            var driveName = Path.GetPathRoot(directory);
            if (!string.IsNullOrEmpty(driveName))
            {
                var driveInfo = new DriveInfo(driveName);
                var driveFormat = driveInfo.DriveFormat;
                _logger.WriteLog("Drive \"{0}\" has File System \"{1}\"", driveInfo.Name, driveFormat);
                return driveFormat.Equals(fileSystem);
            }

            throw new Exception(string.Format("Can't get drive name from path \"{0}\"", directory));
        }

        /// <summary>
        /// A missing directory is logged and skipped rather than raising. The new rule is added to
        /// the directory's existing ACL and does not replace it.
        /// </summary>
        public void SetFullAccessRightsForEveryone(string dirrectoryPath)
        {
            _logger.WriteLog("Set Full Access to directory \"{0}\"", dirrectoryPath);
            if (!Directory.Exists(dirrectoryPath))
            {
                _logger.WriteLog("SetFullAccessRightsForEveryone: Directory \"{0}\" not found.", dirrectoryPath);
                return;
            }

            var directoryInfo = new DirectoryInfo(dirrectoryPath);
            var directorySecurity = directoryInfo.GetAccessControl();
            // WorldSid is the Everyone group. Object and container inheritance combined with
            // NoPropagateInherit make the rule reach the directory's immediate files and
            // subfolders, but not deeper levels.
            directorySecurity.AddAccessRule(
                new FileSystemAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), FileSystemRights.FullControl, InheritanceFlags.ObjectInherit | InheritanceFlags.ContainerInherit, PropagationFlags.NoPropagateInherit, AccessControlType.Allow)
            );
            directoryInfo.SetAccessControl(directorySecurity);
        }

        /// <summary>
        /// The file pattern and searchOption are applied inside each directory that the directory
        /// pattern expands to. A directory whose search throws is logged as a warning and skipped,
        /// so the result holds whatever the other directories returned and may be empty.
        /// </summary>
        public IEnumerable<string> GetFilesByPattern(string pattern, SearchOption searchOption = SearchOption.TopDirectoryOnly)
        {
            string dirPattern;
            string filePattern;
            pattern.GetDirectoryPathAndFileName(out dirPattern, out filePattern);

            _logger.WriteDebug("Collecting files by dir pattern " + dirPattern + " -- file pattern " + filePattern);
            var directories = GetDirectoriesByPattern(dirPattern);

            var files = new List<string>();

            foreach (var directory in directories)
            {
                _logger.WriteDebug("Collecting files from " + directory);
                try
                {
                    files.AddRange(Directory.GetFiles(directory, filePattern, searchOption));
                }
                catch (Exception e)
                {
                    _logger.WriteWarning(string.Format("An exception: '{0}' occurred while files search for path: '{1}' was skipped", e, directory));
                }
            }

            return files;
        }

        /// <summary>
        /// Path parts are split on the separators and empties are dropped. An empty pattern leaves
        /// no parts, and indexing the first part then throws. A drive like "C:" becomes "C:\" so
        /// that it names the drive root rather than the current directory on that drive; a pattern
        /// rooted without a drive ("/Program Files/*") keeps its root.
        /// </summary>
        private IEnumerable<string> GetDirectoriesByPattern(string dirPattern)
        {
            var pathParts = dirPattern.Split(PathUtilites.PathSeparators).Where(part => !string.IsNullOrEmpty(part)).ToList();

            var resultDirs = new List<string>();

            if (pathParts[0].EndsWith(":"))
            {
                pathParts[0] = pathParts[0] + Path.DirectorySeparatorChar;
            }
            else if (Path.IsPathRooted(dirPattern))
            {
                pathParts[0] = Path.GetPathRoot(dirPattern) + pathParts[0];
            }

            // Example, with backslash among the separators: "C:\Logs\*" gives ["C:", "Logs", "*"]
            // and the first part becomes "C:\". The walk starts at index 1 and matches "Logs"
            // under "C:\". It then matches every subdirectory of "C:\Logs", and each of those
            // reaches the end of the parts and is returned.
            InnerGetDirectoriesByPattern(pathParts[0], pathParts, 1, resultDirs);

            return resultDirs;
        }

        /// <summary>
        /// partIndex is the index of the next path part to match. Reaching the end of the parts
        /// means basePath matched every part and is added to the result. Errors are logged per
        /// branch, so the other branches keep going.
        /// </summary>
        private void InnerGetDirectoriesByPattern(string basePath, IList<string> pathParts, int partIndex, List<string> resultDirs)
        {
            try
            {
                // A missing base path, including a first part that names no existing directory,
                // ends only this branch, with an error log.
                if (!Directory.Exists(basePath))
                {
                    _logger.WriteError("Path: '" + basePath + "' is not exist.");
                    return;
                }
                if (partIndex == pathParts.Count)
                {
                    resultDirs.Add(basePath);
                    return;
                }

                // Directory.GetDirectories returns full paths built on basePath, so each recursive
                // call gets a path it can test directly. The current part acts as a wildcard for
                // this one level only.
                var dirs = Directory.GetDirectories(basePath, pathParts[partIndex]);
                foreach (var path in dirs)
                {
                    InnerGetDirectoriesByPattern(path, pathParts, partIndex + 1, resultDirs);
                }
            }
            catch (Exception e)
            {
                _logger.WriteError(string.Format("An exception occurred {0} for path: {1}.", e, basePath));
            }
        }

        public bool IsNtfs(string directoryPath)
        {
            return CheckFileSystem(directoryPath, "NTFS");
        }

        /// <summary>
        /// subLevel counts the levels of unrestricted descent before folderPattern is applied. A
        /// value of 0 matches in baseFolder, 1 matches in each child, and 2 matches in each
        /// grandchild. Every level catches its own exceptions and contributes an empty list, so one
        /// unreadable folder drops only its own subtree.
        /// </summary>
        public IEnumerable<string> SearchSubLevelFolders(string baseFolder, string folderPattern, uint subLevel)
        {
            try
            {
                if (subLevel == 0)
                {
                    return Directory.GetDirectories(baseFolder, folderPattern);
                }

                var foundFolders = new List<string>();
                var dirs = Directory.GetDirectories(baseFolder);
                foreach (var dir in dirs)
                {
                    // subLevel is unsigned, but the zero case returns above, so subLevel - 1 never
                    // wraps.
                    foundFolders.AddRange(SearchSubLevelFolders(dir, folderPattern, subLevel - 1));
                }
                return foundFolders;
            }
            catch (Exception e)
            {
                _logger.WriteError(string.Format("SearchFoldersOnSubLevel(baseFolder: {0}, folderPattern: {1}, subLevel: {2}) An exception occurred: {3}", baseFolder, folderPattern, subLevel, e));
                return new string[0];
            }
        }

        public void DeleteFileIfExists(string fileName)
        {
            if (File.Exists(fileName))
                File.Delete(fileName);
        }

        /// <summary>
        /// Throws DirectoryNotFoundException when no directory can be derived from filePath.
        /// Otherwise the directory is created if missing and remains afterwards. File.Create
        /// truncates any existing file at filePath, and DeleteOnClose removes it when the stream
        /// closes. The final File.Delete usually finds nothing, which File.Delete does not treat as
        /// an error.
        /// </summary>
        public void TestFileAccessibleForWrite(string filePath)
        {
            if (!EnsureFileDirectoryExists(filePath))
                throw new DirectoryNotFoundException();

            using (var file = File.Create(filePath, 1024, FileOptions.DeleteOnClose))
            {
                file.Close();
            }
            File.Delete(filePath);
        }

        /// <summary>
        /// Returns false when no directory part can be derived. A bare file name gives an empty
        /// string from Path.GetDirectoryName, and a root path gives null.
        /// </summary>
        private bool EnsureFileDirectoryExists(string fileName)
        {
            string dir;
            // For paths starting with two backslashes, the directory is the text before the last
            // separator found by the string extensions, instead of the result of
            // Path.GetDirectoryName.
            if (IsNetworkPath(fileName))
            {
                dir = fileName.BeforeLast(fileName.GetDirSeparator());
            }
            else
            {
                dir = Path.GetDirectoryName(fileName);
            }

            if (string.IsNullOrEmpty(dir))
            {
                return false;
            }
            if (!Directory.Exists(dir))
            {
                return Directory.CreateDirectory(dir).Exists;
            }
            return true;
        }

        private static bool IsNetworkPath(string outputPath)
        {
            return outputPath.StartsWith("\\\\");
        }

        /// <summary>
        /// File.Copy here, and File.Move below, do not overwrite; an existing destination makes
        /// them throw IOException.
        /// </summary>
        public void CopyFile(string from, string to)
        {
            File.Copy(@from, to);
        }

        public void MoveFile(string from, string to)
        {
            File.Move(@from, to);
        }

        public bool IsDirectoryExists(string directoryPath)
        {
            return Directory.Exists(directoryPath);
        }

        public IEnumerable<string> GetFilesInDirectoryWithMask(string directory, string mask, SearchOption searchOption)
        {
            return Directory.GetFiles(directory, mask, searchOption);
        }

        public DirectoryInfo CreateDirectory(string path)
        {
            return Directory.CreateDirectory(path);
        }

        /// <summary>
        /// Adds the Hidden flag and keeps every attribute already set.
        /// </summary>
        public void SetFileHidden(FileSystemInfo fileSystem)
        {
            fileSystem.Attributes |= FileAttributes.Hidden;
        }

        public bool IsFileExists(string filePath)
        {
            return File.Exists(filePath);
        }
    }
}
