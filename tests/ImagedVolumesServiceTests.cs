using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using MainApp.Library;
using StorageInfo;
using Xunit;

namespace MacDrive.Tests
{
    public class ImagedVolumesServiceTests
    {
        static readonly string _folder = Path.Combine(Path.GetTempPath(), "ixdefen.macdrive.disk-images");

        static string WriteImageFile(string name, string source, int processID)
        {
            Directory.CreateDirectory(_folder);
            var path = Path.Combine(_folder, name);
            File.WriteAllText(path, $"<MountedImage Source=\"{source}\" ProcessID=\"{processID}\" MountPoint=\"/mnt/image\" FileSystem=\"HFS+\" />");
            return path;
        }

        /// <summary>
        /// An immutable file can't be deleted, as a file that the mounter holds open can't be on Windows.
        /// </summary>
        static void Chattr(string flag, string path)
        {
            Process.Start("chattr", $"{flag} \"{path}\"").WaitForExit();
        }

        [Fact]
        public void DeletesStaleFilesAndAnnouncesHeldOnesUntilTheyAreGone()
        {
            var stale = WriteImageFile("mounted-stale.xml", "/images/old.dmg", 1);
            var held = WriteImageFile("mounted-held.xml", "/images/backup.dmg", 4242);
            Chattr("+i", held);
            var arrived = new ConcurrentQueue<IVolumeInfo>();
            var departed = new ConcurrentQueue<IVolumeInfo>();
            using ( var service = new ImagedVolumesService() ) {
                try {
                    service.VolumeArrived += (sender, e) => arrived.Enqueue(e.VolumeInfo);
                    service.VolumeDeparted += (sender, e) => departed.Enqueue(e.VolumeInfo);
                    service.Start();

                    Assert.False(File.Exists(stale));
                    var volume = Assert.IsAssignableFrom<IImagedVolumeInfo>(Assert.Single(arrived));
                    Assert.Equal("/images/backup.dmg", volume.Source);
                    Assert.Equal(4242, volume.ProcessID);
                    Assert.Equal(new IVolumeInfo[] { volume }, service.ImagedVolumes);

                    Chattr("-i", held);
                    File.Delete(held);
                    Assert.True(Wait.Until(() => departed.Any()));
                    Assert.Equal(volume, Assert.Single(departed));
                    Assert.Empty(service.ImagedVolumes);
                } finally {
                    Chattr("-i", held);
                    File.Delete(held);
                }
            }
        }
    }
}
