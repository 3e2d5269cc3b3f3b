// Stand-in for the maker's IXDEFEN native library: a device opened with kernel32's CreateFile, and
// DeviceIoControl on it. A failed call throws Win32Exception.
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace IXDEFEN.NativeIO
{
    public sealed class NativeFile : IDisposable
    {
        public enum DeviceAccessFlags : uint
        {
            None = 0,
        }

        readonly SafeFileHandle _handle;

        NativeFile(SafeFileHandle handle)
        {
            _handle = handle;
        }

        public static NativeFile OpenDevice(string path, DeviceAccessFlags access)
        {
            const uint FILE_SHARE_READ_WRITE = 3, OPEN_EXISTING = 3;
            var handle = CreateFile(path, access, FILE_SHARE_READ_WRITE, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero);
            if ( handle.IsInvalid ) {
                throw new Win32Exception();
            }
            return new NativeFile(handle);
        }

        public void DeviceIoControl(int controlCode, HGlobal input, HGlobal output)
        {
            if ( !DeviceIoControl(_handle, controlCode, input?.Handle ?? IntPtr.Zero, input?.Size ?? 0, output.Handle, output.Size, out _, IntPtr.Zero) ) {
                throw new Win32Exception();
            }
        }

        public T DeviceIoControl<T>(int controlCode) where T : struct
        {
            using ( var output = HGlobal.Alloc(Marshal.SizeOf<T>()) ) {
                DeviceIoControl(controlCode, null, output);
                return output.PtrToStructure<T>();
            }
        }

        public void Dispose()
        {
            _handle.Dispose();
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern SafeFileHandle CreateFile(string fileName, DeviceAccessFlags access, uint share, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeviceIoControl(SafeFileHandle device, int controlCode, IntPtr inBuffer, int inSize, IntPtr outBuffer, int outSize, out int bytesReturned, IntPtr overlapped);
    }
}
