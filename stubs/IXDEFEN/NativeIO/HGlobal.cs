// Stand-in for the maker's IXDEFEN native library: a block of unmanaged memory from AllocHGlobal.
using System;
using System.Runtime.InteropServices;

namespace IXDEFEN.NativeIO
{
    public sealed class HGlobal : IDisposable
    {
        HGlobal(int size)
        {
            Handle = Marshal.AllocHGlobal(size);
            Size = size;
        }

        public static HGlobal Alloc(int size)
        {
            return new HGlobal(size);
        }

        public IntPtr Handle { get; private set; }
        public int Size { get; }

        public void StructureToPtr<T>(T structure)
        {
            Marshal.StructureToPtr(structure, Handle, false);
        }

        public T PtrToStructure<T>()
        {
            return Marshal.PtrToStructure<T>(Handle);
        }

        public void Dispose()
        {
            Marshal.FreeHGlobal(Handle);
            Handle = IntPtr.Zero;
        }
    }
}
