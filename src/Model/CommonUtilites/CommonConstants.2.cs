using System;
using System.IO;

namespace SyviTec.Model.CommonUtilites
{
    public class CommonConstants
    {
        private const string TempFolderName = "Temp";
        /// <summary>
        /// The Windows folder is taken as the parent of the system folder, for example
        /// C:\Windows\System32 gives C:\Windows.
        /// </summary>
        public static readonly string WindowsPath =
            Directory.GetParent(
                Environment.GetFolderPath(Environment.SpecialFolder.System)).FullName;
        public static readonly string RootCatalog = Path.GetPathRoot(WindowsPath);
        public static readonly string System =
            Environment.GetFolderPath(Environment.SpecialFolder.System);

        /// <summary>
        /// The Program Files paths are built from the system drive root, not read from the
        /// environment.
        /// </summary>
        public static readonly string ProgramFiles = Path.Combine(RootCatalog, "Program Files");
        public static readonly string ProgramFilesX86 =  Path.Combine(RootCatalog, "Program Files (x86)");
        public static readonly string WindowsTemp = Path.Combine(WindowsPath, TempFolderName);

        public static readonly string ApplicationData =
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static readonly string CommonApplicationData =
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string LocalApplicationData =
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        public static readonly string ProgramDataDaldarioLab =
       Path.Combine(CommonApplicationData, "Daldario Lab");

        /// <summary>
        /// This is null if the TEMP variable is not set.
        /// </summary>
        public static readonly string LocalTempPath =
            Environment.GetEnvironmentVariable("TEMP");
        public static readonly string CommonDoucments =
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        /// <summary>
        /// The parent of local application data is used as the base for the Windows XP-style temp
        /// path.
        /// </summary>
        public static readonly string LocalSettings = Directory.GetParent(LocalApplicationData).FullName;
        public static readonly string HardcodeLocalTemp = Path.Combine(LocalApplicationData, TempFolderName);
        public static readonly string HardcodeLocalTempWinXP = Path.Combine(LocalSettings, TempFolderName);
        public static readonly string ComputerName = Environment.MachineName;

        public const string AvzLogCollectorName = "AvzLogsCollector";
        public const string WindowsEventsCollectorName = "WinEvtCollector";

        /// <summary>
        /// A separator line of 200 dashes with a line break before and after.
        /// </summary>
        public static readonly string LogSeparator = Environment.NewLine + new string('-', 200) + Environment.NewLine;
    }
}
