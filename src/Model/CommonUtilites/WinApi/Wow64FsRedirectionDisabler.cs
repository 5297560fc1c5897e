using System;
using System.Runtime.InteropServices;

namespace SyviTec.Model.CommonUtilites.WinApi
{
    /// <summary>
    /// Turns off WOW64 file-system redirection for the calling thread until disposed. Where the
    /// call fails (a 32-bit system), nothing is reverted.
    /// </summary>
    public class Wow64FsRedirectionDisabler : IDisposable
    {
        private IntPtr _oldValue;
        private readonly bool _disabled;

        public Wow64FsRedirectionDisabler()
        {
            _disabled = Wow64DisableWow64FsRedirection(out _oldValue);
        }

        public void Dispose()
        {
            if (_disabled)
                Wow64RevertWow64FsRedirection(_oldValue);
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool Wow64DisableWow64FsRedirection(out IntPtr oldValue);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool Wow64RevertWow64FsRedirection(IntPtr oldValue);
    }
}
