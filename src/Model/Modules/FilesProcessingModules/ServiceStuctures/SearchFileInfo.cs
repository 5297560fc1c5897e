using System.IO;

namespace SyviTec.Model.Modules.FilesProcessingModules.ServiceStuctures
{
    /// <summary>
    /// One group of files to collect: a pattern of a folder path (which may hold wildcards, e.g.
    /// Profiles\*\) plus a file mask, the folder below the module's folder to copy into (empty for
    /// the module's folder itself), whether an existing copy there is replaced, and how deep the
    /// mask is applied in each matching folder.
    /// </summary>
    public struct SearchFileInfo
    {
        public SearchFileInfo(string pattern, string destinationDirectory, bool overwrite, SearchOption searchOption) : this()
        {
            Pattern = pattern;
            DestinationDirectory = destinationDirectory;
            Overwrite = overwrite;
            SearchOption = searchOption;
        }

        public string Pattern { get; private set; }
        public string DestinationDirectory { get; private set; }
        public bool Overwrite { get; private set; }
        public SearchOption SearchOption { get; private set; }
    }
}
