/*
 * Holds machine and user folder paths and a few shared names, all computed from environment
 * variables and special folders once, when the type is first used.
 */
using System;
using System.IO;

namespace SyviTec.Model.CommonUtilites
{
    public class CommonConstants
    {
        /// <summary>
        /// Parent of SystemRoot: with SystemRoot "C:\Windows" this is "C:\", so RootCatalog is also
        /// "C:\", ProgramFiles is "C:\Program Files" and WindowsTemp is "C:\Temp".
        /// </summary>
        public static readonly string WindowsPath = Directory.GetParent(Environment.GetEnvironmentVariable("SystemRoot")).FullName;
        public static readonly string RootCatalog = Path.GetPathRoot(WindowsPath);
        /// <summary>
        /// SystemRoot itself, e.g. "C:\Windows".
        /// </summary>
        public static readonly string System = Environment.GetEnvironmentVariable("SystemRoot");
        public static readonly string ProgramFiles = Path.Combine(RootCatalog, "Program Files");
        public static readonly string ProgramFilesX86 = Path.Combine(RootCatalog, "Program Files (x86)");
        public static readonly string WindowsTemp = Path.Combine(WindowsPath, "Temp");
        public static readonly string ApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        public static readonly string CommonApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        public static readonly string LocalApplicationData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        public static readonly string ProgramDataDaldarioLab = Path.Combine(CommonApplicationData, "Daldario Lab");
        public static readonly string LocalTempPath = Environment.GetEnvironmentVariable("TEMP");
        public static readonly string CommonDoucments = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        /// <summary>
        /// Parent of the local application data folder, e.g. "...\AppData\Local" gives
        /// "...\AppData", which HardcodeLocalTempWinXP extends with "Temp".
        /// </summary>
        public static readonly string LocalSettings = Directory.GetParent(LocalApplicationData).FullName;
        public static readonly string HardcodeLocalTemp = Path.Combine(LocalApplicationData, "Temp");
        public static readonly string HardcodeLocalTempWinXP = Path.Combine(LocalSettings, "Temp");
        public static readonly string ComputerName = Environment.MachineName;
        /// <summary>
        /// A newline, 200 dashes and another newline.
        /// </summary>
        public static readonly string LogSeparator = Environment.NewLine + new string('-', 200) + Environment.NewLine;
        private const string TempFolderName = "Temp";
        public const string AvzLogCollectorName = "AvzLogsCollector";
        public const string WindowsEventsCollectorName = "WinEvtCollector";
    }
}
