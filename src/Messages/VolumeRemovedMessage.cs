using StorageInfo;

namespace MainApp.Messages
{
    /// <summary>
    /// A volume has departed.
    /// </summary>
    class VolumeRemovedMessage
    {
        public VolumeRemovedMessage(IVolumeInfo volumeInfo)
        {
            this.VolumeInfo = volumeInfo;
        }

        public IVolumeInfo VolumeInfo { get; }
    }
}
