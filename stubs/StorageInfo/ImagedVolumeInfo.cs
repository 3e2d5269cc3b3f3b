// Stand-in for the maker's StorageInfo library: a volume that a disk-image mounter has described in
// a mounted-*.xml file, in the plainest form (README.md shows it):
//   <MountedImage Source="C:\Images\Backup.dmg" ProcessID="4242" MountPoint="F:\" FileSystem="HFS+" />
using System;
using System.Xml.Linq;

namespace StorageInfo
{
    public class ImagedVolumeInfo : VolumeInfo, IImagedVolumeInfo
    {
        public ImagedVolumeInfo(XDocument document)
            : this(document.Root)
        {
        }

        ImagedVolumeInfo(XElement image)
            : base((string) image.Attribute("MountPoint"), (string) image.Attribute("FileSystem"), true, (string) image.Attribute("MountPoint"))
        {
            Source = (string) image.Attribute("Source");
            ProcessID = (int) image.Attribute("ProcessID");
        }

        public string Source { get; }
        public int ProcessID { get; }

        protected override object Key => Tuple.Create(base.Key, Source, ProcessID);
    }
}
