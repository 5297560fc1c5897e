using System;
using System.Runtime.InteropServices;
using SyviTec.Model.CommonUtilites.WinApi.Enums;

namespace SyviTec.Model.CommonUtilites.WinApi.Libs
{
    public static class wevtapi
    {
        /// <summary>
        /// Exports the events that match query from a channel (or log file, by flags) into
        /// targetFilePath. A zero session means the local computer. On false, the reason is in
        /// Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("wevtapi.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EvtExportLog(IntPtr session, string path, string query, string targetFilePath, EventExportLogFlags flags);
    }
}
