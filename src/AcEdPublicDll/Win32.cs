using System;
using System.Runtime.InteropServices;

namespace AcEdPublicDll
{
    internal class Win32
    {
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_LARGEICON = 0x0;
        public const uint SHGFI_SAMLLICON = 0x1;
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributers, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
    }
}
