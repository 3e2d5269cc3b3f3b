// Stand-in for the maker's IXDEFEN shell helpers: a path's display name and large icon, from
// shell32's SHGetFileInfo. The icon is frozen, so any thread may use it.
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace IXDEFEN.Shell
{
    public class SHFileInfo
    {
        public string DisplayName { get; private set; }
        public ImageSource LargeIcon { get; private set; }

        public static SHFileInfo ForPath(string path)
        {
            const uint SHGFI_LARGEICON = 0x0, SHGFI_ICON = 0x100, SHGFI_DISPLAYNAME = 0x200;
            var info = new SHFILEINFO();
            SHGetFileInfo(path, 0, ref info, (uint) Marshal.SizeOf<SHFILEINFO>(), SHGFI_ICON | SHGFI_DISPLAYNAME | SHGFI_LARGEICON);
            var result = new SHFileInfo { DisplayName = info.szDisplayName };
            if ( info.hIcon != IntPtr.Zero ) {
                result.LargeIcon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                result.LargeIcon.Freeze();
                DestroyIcon(info.hIcon);
            }
            return result;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)] public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        static extern IntPtr SHGetFileInfo(string path, uint fileAttributes, ref SHFILEINFO info, uint infoSize, uint flags);

        [DllImport("user32.dll")]
        static extern bool DestroyIcon(IntPtr icon);
    }
}
