/*
 * Checks that NoDrivesSelectedViewModel's count line follows the Mac volumes as the volume list
 * passed to StorageInfoService changes.
 */
using Caliburn.Micro;
using MainApp.Library;
using MainApp.ViewModels;
using StorageInfo;
using Xunit;

namespace MacDrive.Tests
{
    public class NoDrivesSelectedViewModelTests
    {
        [Fact]
        public void CountsTheMacDisksAsTheyComeAndGo()
        {
            var events = new EventAggregator();
            var hfs = new VolumeInfo(@"E:\", "HFS+", true, @"E:\");
            // The NTFS volume is not a Mac volume, so the first count is 1.
            var volumes = new IVolumeInfo[] { hfs, new VolumeInfo(@"C:\", "NTFS", true, @"C:\") };
            using ( var volumeInfosService = new VolumeInfosService(events, new StorageInfoService(() => volumes)) ) {
                volumeInfosService.Start();
                var viewModel = new NoDrivesSelectedViewModel(events, volumeInfosService);
                ((IViewAware) viewModel).AttachView(new object());

                Assert.True(Wait.Until(() => viewModel.CountText == "1 Mac disk connected"));
                // The same hfs object stays in the list and counts as unchanged, and the APFS
                // volume takes the place of the NTFS one, so the count becomes 2. An empty list
                // gives "0 Mac disks connected", with the plural.
                volumes = new IVolumeInfo[] { hfs, new VolumeInfo(@"F:\", "APFS", true, @"F:\") };
                Assert.True(Wait.Until(() => viewModel.CountText == "2 Mac disks connected"));
                volumes = new IVolumeInfo[0];
                Assert.True(Wait.Until(() => viewModel.CountText == "0 Mac disks connected"));
            }
        }
    }
}
