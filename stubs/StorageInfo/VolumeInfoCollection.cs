// Stand-in for the maker's StorageInfo library: the volumes last seen, with an event for each
// volume that arrives or departs between two scans.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace StorageInfo
{
    public class VolumeInfoCollection : IEnumerable<IVolumeInfo>
    {
        // Replaced whole on each update, never changed, so enumerating it needs no lock.
        List<IVolumeInfo> _volumes = new List<IVolumeInfo>();

        public event EventHandler<VolumeInfoEventArgs> VolumeInfoArrived;
        public event EventHandler<VolumeInfoEventArgs> VolumeInfoDeparted;

        internal void Update(IEnumerable<IVolumeInfo> currentVolumes)
        {
            var current = currentVolumes.ToList();
            var departed = _volumes.Except(current).ToList();
            var arrived = current.Except(_volumes).ToList();
            _volumes = _volumes.Except(departed).Concat(arrived).ToList();

            foreach ( var volume in departed ) {
                VolumeInfoDeparted?.Invoke(this, new VolumeInfoEventArgs(volume));
            }
            foreach ( var volume in arrived ) {
                VolumeInfoArrived?.Invoke(this, new VolumeInfoEventArgs(volume));
            }
        }

        public IEnumerator<IVolumeInfo> GetEnumerator()
        {
            return _volumes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
