// Stand-in for the maker's StorageInfo library: the volume that arrived or departed.
using System;

namespace StorageInfo
{
    public class VolumeInfoEventArgs : EventArgs
    {
        public VolumeInfoEventArgs(IVolumeInfo volumeInfo)
        {
            VolumeInfo = volumeInfo;
        }

        public IVolumeInfo VolumeInfo { get; }
    }
}
