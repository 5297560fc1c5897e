using System.Runtime.InteropServices;

namespace SyviTec.Model.CommonUtilites.WinApi.Libs
{
    public static class Kernel32
    {
        /// <summary>
        /// The system's OEM code page, used by console tools.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetOEMCP();

        /// <summary>
        /// The system's ANSI code page.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetACP();
    }
}
