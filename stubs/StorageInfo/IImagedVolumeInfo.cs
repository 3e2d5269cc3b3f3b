// Stand-in for the maker's StorageInfo library: a volume mounted from a disk image by another process.
namespace StorageInfo
{
    public interface IImagedVolumeInfo : IVolumeInfo
    {
        string Source { get; }
        int ProcessID { get; }
    }
}
