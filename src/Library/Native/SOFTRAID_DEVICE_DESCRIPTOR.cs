using System.Runtime.InteropServices;
using IXDEFEN.NativeIO;

namespace MainApp.Library.Native
{
    /// <summary>
    /// What the RAID driver answers to a storage device query: the standard descriptor, followed by
    /// the RAID properties.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    struct SOFTRAID_DEVICE_DESCRIPTOR
    {
        public STORAGE_DEVICE_DESCRIPTOR Descriptor;
        public SOFTRAID_PROPERTIES Properties;

        [StructLayout(LayoutKind.Sequential)]
        public struct SOFTRAID_PROPERTIES
        {
            public RAID_LEVEL RaidLevel;
        }
    }
}
