/*
 * Declares shell32 and user32 entry points for two jobs. The first is shell change notification.
 * SHChangeNotifyRegister asks the shell to post a chosen message to a window for chosen events.
 * With NewDelivery, each message's wParam and lParam go to SHChangeNotification_Lock, which yields
 * the item pidls and the event. SHGetPathFromIDListEx turns a pidl into a path, and
 * SHChangeNotification_Unlock frees the data. The second is window messaging: EnumWindows visits
 * the top-level windows, GetWindowThreadProcessId gives each one's process, and PostMessage queues
 * a message to it.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace MainApp.Library.Native
{
    /// <summary>
    /// The shell32 and user32 calls, constants and structures that the app uses.
    /// </summary>
    static class NativeMethods
    {
        /// <summary>
        /// Buffer length, in UTF-16 characters, for paths read with SHGetPathFromIDListEx.
        /// </summary>
        public const int MAX_PATH = 260;

        public enum CSIDL
        {
            CSIDL_DRIVES = 0x0011,
        }

        [Flags]
        public enum SHCNRF
        {
            ShellLevel = 0x0002,
            NewDelivery = 0x8000,
        }

        [Flags]
        public enum SHCNE : uint
        {
            MEDIAINSERTED = 0x00000020,
            RENAMEFOLDER = 0x00020000,
            ALLEVENTS = 0x7FFFFFFF,
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SHChangeNotifyEntry
        {
            public IntPtr pidl;
            /// <summary>
            /// Marshalled as a 4-byte Win32 BOOL so that the structure matches the native layout.
            /// </summary>
            [MarshalAs(UnmanagedType.Bool)] public bool fRecursive;
        }

        public delegate bool EnumWindowsCallback(IntPtr hwnd, IntPtr lParam);

        [DllImport("shell32.dll")]
        public static extern uint SHChangeNotifyRegister(IntPtr hwnd, SHCNRF fSources, SHCNE fEvents, uint wMsg, int cEntries, [In] SHChangeNotifyEntry[] pshcne);

        [DllImport("shell32.dll")]
        public static extern bool SHChangeNotifyUnregister(uint ulID);

        [DllImport("shell32.dll")]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll")]
        public static extern IntPtr SHChangeNotification_Lock(IntPtr hChange, int dwProcId, out IntPtr pppidl, out SHCNE plEvent);

        [DllImport("shell32.dll")]
        public static extern bool SHChangeNotification_Unlock(IntPtr hLock);

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern bool SHGetPathFromIDListEx(IntPtr pidl, StringBuilder pszPath, int cchPath, out int uOpts);

        [DllImport("user32.dll")]
        public static extern bool EnumWindows(EnumWindowsCallback lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        public static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);
    }
}
