// Stand-in for the maker's StorageInfo library: a volume as System.IO.DriveInfo sees it. Two
// volume infos are equal when all that they were made from is equal; the sizes are read live.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace StorageInfo
{
    public class VolumeInfo : IVolumeInfo
    {
        readonly string[] _mountPoints;

        public VolumeInfo(string path, string fileSystemName, bool isReady, params string[] mountPoints)
        {
            Path = path;
            FileSystemName = fileSystemName;
            IsReady = isReady;
            _mountPoints = mountPoints;
        }

        public static VolumeInfo FromDrive(DriveInfo drive)
        {
            return new VolumeInfo(drive.Name, drive.IsReady ? drive.DriveFormat : null, drive.IsReady, drive.RootDirectory.FullName);
        }

        public string Path { get; }
        public string FileSystemName { get; }
        public bool IsReady { get; }
        public IEnumerable<string> MountPoints => _mountPoints;
        public long AvailableFreeSpace => new DriveInfo(_mountPoints.First()).AvailableFreeSpace;
        public long Capacity => new DriveInfo(_mountPoints.First()).TotalSize;

        protected virtual object Key => Tuple.Create(Path, FileSystemName, IsReady, string.Join("|", _mountPoints));

        public override bool Equals(object obj)
        {
            return obj is VolumeInfo other && other.GetType() == GetType() && other.Key.Equals(Key);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }
    }
}
