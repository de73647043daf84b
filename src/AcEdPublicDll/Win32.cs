/*
 * Declares the shell SHGetFileInfo call with its SHFILEINFO result structure and the flags for
 * requesting a file's large or small icon.
 */
using System;
using System.Runtime.InteropServices;

namespace AcEdPublicDll
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
    public struct SHFILEINFO
    {
        public IntPtr hIcon;
        public int iIcon;
        public uint dwAttributes;
        /// <summary>
        /// Inline fixed buffers of 260 and 80 characters match the native structure; CharSet.Auto
        /// on both the struct and the import keeps their character widths in agreement.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szDisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
        public string szTypeName;
    }

    internal class Win32
    {
        public const uint SHGFI_ICON = 0x100;
        public const uint SHGFI_LARGEICON = 0x0;
        public const uint SHGFI_SMALLICON = 0x1;
        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo", CharSet = CharSet.Auto)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributers, ref SHFILEINFO psfi, uint cbSizeFileInfo, uint uFlags);
    }
}
