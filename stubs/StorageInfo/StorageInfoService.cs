// Stand-in for the maker's StorageInfo library: reads the system's volumes (System.IO.DriveInfo
// unless another reader is given), then reads them again on a timer and raises the differences.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace StorageInfo
{
    public class StorageInfoService : IStorageInfoService, IDisposable
    {
        static readonly TimeSpan RescanInterval = TimeSpan.FromSeconds(2);
        readonly object _lock = new object();
        readonly Func<IEnumerable<IVolumeInfo>> _readVolumes;
        Timer _rescanTimer;

        public StorageInfoService(Func<IEnumerable<IVolumeInfo>> readVolumes = null)
        {
            _readVolumes = readVolumes ?? (() => DriveInfo.GetDrives().Select(VolumeInfo.FromDrive));
        }

        public VolumeInfoCollection VolumeInfos { get; } = new VolumeInfoCollection();

        public void Start()
        {
            Rescan();
            _rescanTimer = new Timer(state => Rescan(), null, RescanInterval, RescanInterval);
        }

        void Rescan()
        {
            lock ( _lock ) {
                VolumeInfos.Update(_readVolumes());
            }
        }

        public void Dispose()
        {
            _rescanTimer?.Dispose();
        }
    }
}
