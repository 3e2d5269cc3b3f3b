/*
 * Mounts volumes and snapshots through MountWizardViewModel on in-memory APFS containers.
 * Container state is shared by path, so a new ApfsVolume for the same path shows what the wizard
 * changed.
 */
using System.Threading.Tasks;
using MainApp.Modules.MountSelector.ViewModels;
using StorageInfo;
using Xunit;

namespace MacDrive.Tests
{
    public class MountWizardViewModelTests
    {
        [Fact]
        public async Task MountsAnotherVolumeOfTheContainer()
        {
            // Each test uses its own path, because containers stay in a static dictionary for the
            // whole process.
            var volumeInfo = new VolumeInfo(@"H:\", "APFS", true, @"H:\");
            var volume = new ApfsVolume(volumeInfo);
            volume.AddVolume("Data");
            volume.AddVolume("Preboot");
            var wizard = new MountWizardViewModel(volume, false);

            // The container also holds H:\, the volume mounted now, and that volume is expected
            // not to be offered.
            Assert.Equal(new[] { "Data", "Preboot" }, wizard.Items);
            wizard.SelectedItem = "Preboot";
            await wizard.Mount();

            Assert.Null(wizard.Error);
            // The test checks the result through a fresh object that reads the shared container.
            Assert.Equal("Preboot", new ApfsVolume(volumeInfo).Name);
        }

        [Fact]
        public async Task MountsASnapshotAndShowsTheErrorPageWhenMountingFails()
        {
            var volumeInfo = new VolumeInfo(@"I:\", "APFS", true, @"I:\");
            var volume = new ApfsVolume(volumeInfo);
            volume.AddSnapshot("Monday");
            volume.AddSnapshot("Tuesday");
            var wizard = new MountWizardViewModel(volume, true);

            Assert.Equal(new[] { "Monday", "Tuesday" }, wizard.Items);
            wizard.SelectedItem = "Tuesday";
            await wizard.Mount();
            Assert.Null(wizard.Error);
            Assert.Equal("Tuesday", new ApfsVolume(volumeInfo).CurrentSnapshot.Name);

            // Mounting the snapshot that is already mounted makes ApfsVolume throw. The wizard
            // must catch the exception and report it through Error, with the snapshot's name in
            // its message.
            var again = new MountWizardViewModel(volume, true) { SelectedItem = "Tuesday" };
            await again.Mount();
            Assert.Contains("Tuesday", again.Error.Message);
        }
    }
}
