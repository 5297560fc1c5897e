using System.IO;

namespace SyviTec.Model.CommonUtilites.StandardClassesExtensions
{
    /// <summary>
    /// Both separators are recognised whatever the platform, so Windows-style and Unix-style
    /// paths split alike.
    /// </summary>
    public static class PathUtilites
    {
        public static readonly char[] PathSeparators = { '\\', '/' };

        /// <summary>
        /// Splits at the last separator without validating the path, so that path + separator +
        /// name gives the input back. With no separator, path is empty and separator is the
        /// platform's one, ready to join the name to another folder. A name directly under the
        /// root ("/r.zip") gives the root as path and an empty separator.
        /// </summary>
        public static void GetFilePathAndNameUnsafe(string fullFileName, out string path, out string name, out string separator)
        {
            var index = fullFileName.LastIndexOfAny(PathSeparators);
            if (index < 0)
            {
                path = string.Empty;
                name = fullFileName;
                separator = Path.DirectorySeparatorChar.ToString();
                return;
            }

            path = fullFileName.Substring(0, index);
            name = fullFileName.Substring(index + 1);
            separator = fullFileName[index].ToString();

            if (path.Length == 0)
            {
                path = separator;
                separator = string.Empty;
            }
        }

        public static string CombinePath(params string[] paths)
        {
            return Path.Combine(paths);
        }
    }
}
