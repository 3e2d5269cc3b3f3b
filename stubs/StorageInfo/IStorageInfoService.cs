// Stand-in for the maker's StorageInfo library: the service that watches the system's volumes.
namespace StorageInfo
{
    public interface IStorageInfoService
    {
        VolumeInfoCollection VolumeInfos { get; }

        void Start();
    }
}
