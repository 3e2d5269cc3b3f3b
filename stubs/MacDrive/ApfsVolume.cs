// Stand-in for the maker's APFS driver. Its state is kept in memory: for the volume mounted at each
// path, the volumes of its container with their snapshots, and which volume and snapshot is mounted
// there. A volume starts alone in its container, with no snapshots; AddVolume and AddSnapshot
// add to what the driver would find on the disk.
using System;
using System.Collections.Generic;
using System.Linq;
using StorageInfo;

namespace MacDrive
{
    public class ApfsVolume
    {
        class Container
        {
            public readonly Dictionary<string, List<string>> SnapshotsByVolume = new Dictionary<string, List<string>>();
            public string MountedVolume;
            public string MountedSnapshot;
        }

        static readonly Dictionary<string, Container> _containersByPath = new Dictionary<string, Container>();
        readonly Container _container;

        public ApfsVolume(IVolumeInfo volumeInfo)
        {
            if ( volumeInfo.FileSystemName != "APFS" ) {
                throw new ArgumentException($"{volumeInfo.Path} is not an APFS volume.", nameof(volumeInfo));
            }
            lock ( _containersByPath ) {
                if ( !_containersByPath.TryGetValue(volumeInfo.Path, out _container) ) {
                    _containersByPath[volumeInfo.Path] = _container = new Container { MountedVolume = volumeInfo.Path };
                    _container.SnapshotsByVolume[volumeInfo.Path] = new List<string>();
                }
            }
        }

        public string Name => _container.MountedVolume;
        public IEnumerable<string> VolumesInContainer => _container.SnapshotsByVolume.Keys.ToList();
        public IEnumerable<ApfsSnapshot> SnapshotsInVolume => _container.SnapshotsByVolume[Name].Select(name => new ApfsSnapshot(name)).ToList();
        public ApfsSnapshot CurrentSnapshot => _container.MountedSnapshot == null ? null : new ApfsSnapshot(_container.MountedSnapshot);

        public void AddVolume(string name)
        {
            _container.SnapshotsByVolume.Add(name, new List<string>());
        }

        public void AddSnapshot(string name)
        {
            _container.SnapshotsByVolume[Name].Add(name);
        }

        public void MountVolume(string name)
        {
            if ( !_container.SnapshotsByVolume.ContainsKey(name) ) {
                throw new InvalidOperationException($"There is no volume {name} in this container.");
            }
            _container.MountedVolume = name;
            _container.MountedSnapshot = null;
        }

        public void MountSnapshot(string name)
        {
            if ( !_container.SnapshotsByVolume[Name].Contains(name) ) {
                throw new InvalidOperationException($"There is no snapshot {name} of {Name}.");
            }
            if ( _container.MountedSnapshot == name ) {
                throw new InvalidOperationException($"The snapshot {name} is mounted already.");
            }
            _container.MountedSnapshot = name;
        }
    }

    public class ApfsSnapshot
    {
        public ApfsSnapshot(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
