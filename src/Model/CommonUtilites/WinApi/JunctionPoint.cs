using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using SyviTec.Model.CommonUtilites.WinApi.Enums;

namespace SyviTec.Model.CommonUtilites.WinApi
{
    /// <summary>
    /// Reads NTFS junctions (mount-point reparse points) through kernel32. Failures to open or
    /// read a path raise IOException with the Win32 error as inner exception.
    /// </summary>
    public static class JunctionPoint
    {
        private const uint FileShareReadWriteDelete = 0x1 | 0x2 | 0x4;
        private const uint FileFlagBackupSemantics = 0x02000000;
        private const uint FileFlagOpenReparsePoint = 0x00200000;
        private const uint FsctlGetReparsePoint = 0x000900A8;
        private const uint IoReparseTagMountPoint = 0xA0000003;
        private const int ErrorNotAReparsePoint = 4390;
        private const int MaximumReparseDataBufferSize = 16 * 1024;
        // Tag (4), data length (2), reserved (2), then four 2-byte offsets and lengths.
        private const int PathBufferOffset = 16;
        private const string NonInterpretedPathPrefix = @"\??\";
        private static readonly IntPtr InvalidHandleValue = new IntPtr(-1);

        /// <summary>
        /// False for a missing path, a path that is not a reparse point, or a reparse point of
        /// another kind (such as a symbolic link).
        /// </summary>
        public static bool Exists(string path)
        {
            if (!Directory.Exists(path))
                return false;

            return ReadTarget(path) != null;
        }

        public static string GetTarget(string path)
        {
            var target = ReadTarget(path);
            if (target == null)
                throw new IOException("Path \"" + path + "\" is not a junction point.");

            return target;
        }

        /// <summary>
        /// The substitute name of the mount point without its \??\ prefix, or null when the path is
        /// not a junction.
        /// </summary>
        private static string ReadTarget(string path)
        {
            var handle = CreateFile(path, EFileAccess.GenericRead, FileShareReadWriteDelete, IntPtr.Zero,
                ECreationDisposition.OpenExisting, FileFlagBackupSemantics | FileFlagOpenReparsePoint, IntPtr.Zero);
            if (handle == InvalidHandleValue)
                throw new IOException("Unable to open reparse point \"" + path + "\".", new Win32Exception(Marshal.GetLastWin32Error()));

            try
            {
                var buffer = new byte[MaximumReparseDataBufferSize];
                int bytesReturned;
                if (!DeviceIoControl(handle, FsctlGetReparsePoint, IntPtr.Zero, 0, buffer, buffer.Length, out bytesReturned, IntPtr.Zero))
                {
                    var error = Marshal.GetLastWin32Error();
                    if (error == ErrorNotAReparsePoint)
                        return null;

                    throw new IOException("Unable to get information about reparse point \"" + path + "\".", new Win32Exception(error));
                }

                if (BitConverter.ToUInt32(buffer, 0) != IoReparseTagMountPoint)
                    return null;

                var substituteNameOffset = BitConverter.ToUInt16(buffer, 8);
                var substituteNameLength = BitConverter.ToUInt16(buffer, 10);
                var target = Encoding.Unicode.GetString(buffer, PathBufferOffset + substituteNameOffset, substituteNameLength);

                if (target.StartsWith(NonInterpretedPathPrefix))
                    target = target.Substring(NonInterpretedPathPrefix.Length);

                return target;
            }
            finally
            {
                CloseHandle(handle);
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr CreateFile(string lpFileName, EFileAccess dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, ECreationDisposition dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool DeviceIoControl(IntPtr hDevice, uint dwIoControlCode, IntPtr lpInBuffer, int nInBufferSize,
            [Out] byte[] lpOutBuffer, int nOutBufferSize, out int lpBytesReturned, IntPtr lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool CloseHandle(IntPtr hObject);
    }
}
