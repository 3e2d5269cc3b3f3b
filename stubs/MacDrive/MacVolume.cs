// Stand-in for the maker's Mac volume reader: counts the files and folders under the mount point,
// skipping folders that can't be read and links to other folders.
using System;
using System.IO;
using System.Linq;
using StorageInfo;

namespace MacDrive
{
    public class MacVolume
    {
        public long FileCount { get; private set; }
        public long FolderCount { get; private set; }

        public static MacVolume FromVolumeInfo(IVolumeInfo volumeInfo)
        {
            var volume = new MacVolume();
            volume.Count(new DirectoryInfo(volumeInfo.MountPoints.First()));
            return volume;
        }

        void Count(DirectoryInfo folder)
        {
            try {
                foreach ( var entry in folder.EnumerateFileSystemInfos() ) {
                    if ( !(entry is DirectoryInfo subfolder) ) {
                        FileCount++;
                    } else if ( !subfolder.Attributes.HasFlag(FileAttributes.ReparsePoint) ) {
                        FolderCount++;
                        Count(subfolder);
                    }
                }
            } catch ( UnauthorizedAccessException ) { }
        }
    }

    public static class VolumeInfoExtensions
    {
        public static bool IsMacVolume(this IVolumeInfo volumeInfo)
        {
            return new[] { "HFS", "HFS+", "HFSJ", "HFSX", "HFSXJ", "APFS" }.Contains(volumeInfo.FileSystemName);
        }
    }
}
