using System;
using System.IO;

namespace SyviTec.Model.CommonUtilites.StandardClassesExtensions
{
    /// <summary>
    /// Cutting helpers look for the first (or, for BeforeLast, the last) ordinal occurrence of the
    /// mark. When the mark is absent, Before and BeforeLast give the whole string and After gives
    /// an empty string.
    /// </summary>
    public static class StringExtensions
    {
        public static string Before(this string str, string mark)
        {
            var index = str.IndexOf(mark, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(0, index);
        }

        public static string Before(this string str, char mark)
        {
            var index = str.IndexOf(mark);
            return index < 0 ? str : str.Substring(0, index);
        }

        public static string After(this string str, string mark)
        {
            var index = str.IndexOf(mark, StringComparison.Ordinal);
            return index < 0 ? string.Empty : str.Substring(index + mark.Length);
        }

        public static string After(this string str, char mark)
        {
            var index = str.IndexOf(mark);
            return index < 0 ? string.Empty : str.Substring(index + 1);
        }

        public static string BeforeLast(this string str, string mark)
        {
            var index = str.LastIndexOf(mark, StringComparison.Ordinal);
            return index < 0 ? str : str.Substring(0, index);
        }

        /// <summary>
        /// The separator ('\' or '/') that occurs last in the path, so that BeforeLast with it
        /// gives the directory part. A path with no separator gets the platform's one.
        /// </summary>
        public static string GetDirSeparator(this string path)
        {
            var index = path.LastIndexOfAny(PathUtilites.PathSeparators);
            return index < 0 ? Path.DirectorySeparatorChar.ToString() : path[index].ToString();
        }

        /// <summary>
        /// Splits at the last separator. A path with no separator gives an empty directory and
        /// the whole path as the file name.
        /// </summary>
        public static void GetDirectoryPathAndFileName(this string path, out string directoryPath, out string fileName)
        {
            PathUtilites.GetFilePathAndNameUnsafe(path, out directoryPath, out fileName, out _);
        }

        /// <summary>
        /// Case-insensitive, compared with the invariant culture.
        /// </summary>
        public static bool ContainsI(this string str, string value)
        {
            return str.IndexOf(value, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Case-insensitive, compared ordinally.
        /// </summary>
        public static bool ContainsOrI(this string str, string value)
        {
            return str.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
