using StorageInfo;

namespace MainApp.Messages
{
    /// <summary>
    /// A volume has arrived.
    /// </summary>
    class VolumeArrivedMessage
    {
        public VolumeArrivedMessage(IVolumeInfo volumeInfo)
        {
            this.VolumeInfo = volumeInfo;
        }

        public IVolumeInfo VolumeInfo { get; }
    }
}
