/*
 * Once a window's handle exists, registers it for shell change notifications on the Drives folder
 * and hooks its message loop. Folder-rename and media-inserted events become a DriveLabelChanged
 * message published on the UI thread two seconds later. The window's Unloaded event ends the
 * registration.
 */
using Caliburn.Micro;
using MainApp.Library.Native;
using MainApp.Messages;
using System;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;

using static MainApp.Library.Native.NativeMethods;

namespace MainApp.Library
{
    class ShellNotifications
    {
        public static void Attach(Window window)
        {
            // The instance is not stored anywhere; the delegates subscribed to the window keep it
            // alive.
            new ShellNotifications(window);
        }

        const uint WM_USER = 0x0400;
        /// <summary>
        /// Notifications arrive as this message number, so no other use of WM_USER on the same
        /// window may share it.
        /// </summary>
        const uint _shellMessageNumber = WM_USER;
        /// <summary>
        /// Zero means not registered.
        /// </summary>
        uint _registrationHandle;

        private ShellNotifications(Window window)
        {
            window.Unloaded += Window_Unloaded;
            window.SourceInitialized += Window_SourceInitialized;
        }

        private void Window_Unloaded(object sender, RoutedEventArgs e)
        {
            if ( _registrationHandle != 0 ) {
                NativeMethods.SHChangeNotifyUnregister(_registrationHandle);
                _registrationHandle = 0;
            }
        }

        /// <summary>
        /// Registration waits for SourceInitialized because SHChangeNotifyRegister needs the
        /// window's HWND.
        /// </summary>
        private void Window_SourceInitialized(object sender, EventArgs e)
        {
            var window = (Window) sender;
            var windowHelper = new WindowInteropHelper(window);

            // A nonzero HRESULT skips registration entirely, leaving the handle at 0.
            var result = NativeMethods.SHGetSpecialFolderLocation(windowHelper.Handle, CSIDL.CSIDL_DRIVES, out IntPtr driveFolderIdList);
            if ( result == 0 ) {
                try {
                    var notifyEntries = new[] {
                        new SHChangeNotifyEntry {
                            pidl = driveFolderIdList,
                            fRecursive = false,
                        },
                    };

                    // NewDelivery means each message carries a handle that has to be opened with
                    // SHChangeNotification_Lock, which is why HandleMessages does so.
                    var sources = SHCNRF.ShellLevel | SHCNRF.NewDelivery;
                    var events = SHCNE.ALLEVENTS;
                    uint messageNumber = _shellMessageNumber;
                    var entryCount = 1;

                    _registrationHandle = NativeMethods.SHChangeNotifyRegister(windowHelper.Handle, sources, events, messageNumber, entryCount, notifyEntries);

                    // The hook is added only after a successful registration; otherwise messages
                    // are never inspected.
                    if ( _registrationHandle != 0 ) {
                        var source = (HwndSource) HwndSource.FromVisual(window);
                        source.AddHook(HandleMessages);
                    }
                } finally {
                    // The Drives folder's ID list is freed in every case, including after a
                    // successful registration.
                    Marshal.FreeCoTaskMem(driveFolderIdList);
                    driveFolderIdList = IntPtr.Zero;
                }
            }
        }

        private IntPtr HandleMessages(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch ( msg ) {
                case (int) _shellMessageNumber: {
                        // wParam and this value go unchanged to SHChangeNotification_Lock, which
                        // returns the event type and a pointer to its ID-list array.
                        var notificationCode = lParam.ToInt32();

                        var notificationInfoLockHandle = NativeMethods.SHChangeNotification_Lock(wParam, notificationCode, out IntPtr extraDataPtr, out SHCNE shellEvent);

                        if ( notificationInfoLockHandle != IntPtr.Zero ) {
                            try {
                                // Reads the first ID list of the array, which names the item the
                                // event concerns.
                                var primaryIdList = Marshal.ReadIntPtr(extraDataPtr);

                                // A path longer than MAX_PATH makes the conversion fail, and the
                                // event is dropped.
                                var pathBuilder = new StringBuilder(MAX_PATH);

                                if ( NativeMethods.SHGetPathFromIDListEx(primaryIdList, pathBuilder, pathBuilder.Capacity, out _) ) {
                                    if ( shellEvent.HasFlag(SHCNE.RENAMEFOLDER) || shellEvent.HasFlag(SHCNE.MEDIAINSERTED) ) {
                                        // The path is published two seconds later on the UI
                                        // thread. The captured builder is not touched again after
                                        // this point.
                                        Task.Delay(TimeSpan.FromSeconds(2)).ContinueWith(t =>
                                            IoC.Get<IEventAggregator>().PublishOnUIThreadAsync(new DriveLabelChanged(pathBuilder.ToString())));
                                    }
                                }
                            } finally {
                                // The lock is released in finally, so a failing conversion never
                                // leaves the notification locked.
                                NativeMethods.SHChangeNotification_Unlock(notificationInfoLockHandle);
                                notificationInfoLockHandle = IntPtr.Zero;
                            }
                        }
                        break;
                    }
            }

            // handled stays false, so other hooks still see every message.
            return IntPtr.Zero;
        }
    }
}
