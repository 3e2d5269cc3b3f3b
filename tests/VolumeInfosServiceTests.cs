/*
 * Checks which volumes VolumeInfosService keeps and which it announces. The test feeds it a fixed
 * list, then drops one volume and waits for the next rescan. The file also turns off parallel runs
 * for the whole assembly.
 */
using System.Linq;
using Caliburn.Micro;
using MainApp.Library;
using MainApp.Messages;
using StorageInfo;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MacDrive.Tests
{
    public class VolumeInfosServiceTests
    {
        [Fact]
        public void KeepsAndAnnouncesOnlyTheSupportedFileSystems()
        {
            var hfs = new VolumeInfo(@"E:\", "HFS+", true, @"E:\");
            var apfs = new VolumeInfo(@"F:\", "APFS", true, @"F:\");
            var ntfs = new VolumeInfo(@"C:\", "NTFS", true, @"C:\");
            var notReady = new VolumeInfo(@"G:\", "HFSX", false, @"G:\");
            // This volume has no mount point.
            var unmounted = new VolumeInfo(@"\\?\Volume{0b1c}\", "APFS", true);
            IVolumeInfo[] volumes = { hfs, apfs, ntfs, notReady, unmounted };
            var events = new EventAggregator();
            var recorder = new MessageRecorder(events);
            var storageInfoService = new StorageInfoService(() => volumes);
            using ( var service = new VolumeInfosService(events, storageInfoService) ) {
                service.Start();

                // Only ready Mac volumes that have a mount point are kept.
                Assert.Equal(new IVolumeInfo[] { hfs, apfs }, service.SupportedVolumes);
                // VolumeArrivedMessage is expected for every Mac volume, including the one that is
                // not ready and the one with no mount point, but not for NTFS. The test asserts
                // this without waiting, so Start publishes the first scan's messages before it
                // returns.
                Assert.Equal(new IVolumeInfo[] { hfs, apfs, notReady, unmounted }, recorder.OfType<VolumeArrivedMessage>().Select(m => m.VolumeInfo));

                volumes = new IVolumeInfo[] { apfs, ntfs, notReady, unmounted };
                Assert.True(Wait.Until(() => recorder.OfType<VolumeRemovedMessage>().Any()));
                // Single proves that only hfs was removed. The other volumes are equal by key from
                // scan to scan, so they are not reported as departed.
                Assert.Equal(hfs, recorder.OfType<VolumeRemovedMessage>().Single().VolumeInfo);
                Assert.Equal(new IVolumeInfo[] { apfs }, service.SupportedVolumes);
            }
        }
    }
}
