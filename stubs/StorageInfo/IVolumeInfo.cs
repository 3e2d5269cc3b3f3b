// Stand-in for the maker's StorageInfo library: one volume of the system.
using System.Collections.Generic;

namespace StorageInfo
{
    public interface IVolumeInfo
    {
        string Path { get; }
        string FileSystemName { get; }
        bool IsReady { get; }
        IEnumerable<string> MountPoints { get; }
        long AvailableFreeSpace { get; }
        long Capacity { get; }
    }
}
