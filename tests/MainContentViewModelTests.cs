/*
 * Checks what MainContentViewModel shows for a licence and for the volumes the system reports. The
 * theory sets every licence property before building the view model and asserts right away, so the
 * view model must read the licence when it is constructed. The other tests change the licence or
 * the volume list after construction and poll, because those updates reach the view model through
 * the aggregator and the two-second rescan.
 */
using System;
using Caliburn.Micro;
using IxdefenLicense;
using MainApp.Library;
using MainApp.ViewModels;
using StorageInfo;
using Xunit;

namespace MacDrive.Tests
{
    public class MainContentViewModelTests
    {
        /// <summary>
        /// The volume service is not started, so no folder watcher or timer outlives the test.
        /// </summary>
        static MainContentViewModel Create(IEventAggregator events, LicenseService licenseService)
        {
            return new MainContentViewModel(new WindowManager(), events, new VolumeInfosService(events, new StorageInfoService()), licenseService);
        }

        /// <summary>
        /// Each row gives the state, the days until expiry (null for none), the features,
        /// HasBeenActivated, the expected IsLicenseActive, the licence line and the upgrade line.
        /// For example, 12.5 days with no features and no activation give "About 12 days remaining
        /// in trial". With ExpiringLicense and activation the text says "your license", and at 45.5
        /// days no line is shown. With no expiry and no Pro flag the upgrade offer appears, and Pro
        /// removes it.
        /// </summary>
        [Theory]
        [InlineData(LicenseState.Missing, null, LicenseFeatures.None, false, false, "Beta has ended", null)]
        [InlineData(LicenseState.Expired, null, LicenseFeatures.None, false, false, "Your license has expired", null)]
        [InlineData(LicenseState.Invalid, null, LicenseFeatures.None, false, false, "Your license is invalid", null)]
        [InlineData(LicenseState.Active, 0.5, LicenseFeatures.None, false, true, "Less than a day remaining in trial", null)]
        [InlineData(LicenseState.Active, 12.5, LicenseFeatures.None, false, true, "About 12 days remaining in trial", null)]
        [InlineData(LicenseState.Active, 0.5, LicenseFeatures.ExpiringLicense, true, true, "Less than a day remaining in your license", null)]
        [InlineData(LicenseState.Active, 20.5, LicenseFeatures.ExpiringLicense, true, true, "About 20 days remaining in your license", null)]
        [InlineData(LicenseState.Active, 45.5, LicenseFeatures.ExpiringLicense, true, true, null, null)]
        [InlineData(LicenseState.Active, null, LicenseFeatures.None, true, true, null, "Get MacDrive 11 Pro")]
        [InlineData(LicenseState.Active, null, LicenseFeatures.Pro, true, true, null, null)]
        public void ShowsTheLicenceState(LicenseState state, double? daysLeft, LicenseFeatures features, bool activated, bool isActive, string licenseText, string upgradeText)
        {
            var events = new EventAggregator();
            var licenseService = new LicenseService(events, new WindowManager());
            var license = (MacDriveLicense) licenseService.License;
            license.State = state;
            license.ExpirationType = daysLeft.HasValue ? ExpirationType.Time : ExpirationType.None;
            // The half days leave a margin, so the milliseconds that pass before the view model
            // reads the date cannot move the count across a whole day.
            license.ExpirationDate = daysLeft.HasValue ? DateTime.UtcNow.AddDays(daysLeft.Value) : (DateTime?) null;
            license.ActiveFeatures = (int) features;
            license.HasBeenActivated = activated;

            var viewModel = Create(events, licenseService);

            // IsLicenseActive is expected to be true in exactly the rows whose state is Active.
            Assert.Equal(isActive, viewModel.IsLicenseActive);
            Assert.Equal(licenseText, viewModel.LicenseText);
            Assert.Equal(upgradeText, viewModel.UpgradeText);
        }

        [Fact]
        public void RenewsTheLicenceLineOnLicenceMessages()
        {
            var events = new EventAggregator();
            var licenseService = new LicenseService(events, new WindowManager());
            var viewModel = Create(events, licenseService);

            ((MacDriveLicense) licenseService.License).State = LicenseState.Expired;

            // The new state reaches the view model as a message after construction, so the test
            // polls.
            Assert.True(Wait.Until(() => viewModel.LicenseText == "Your license has expired"));
        }

        [Fact]
        public void SwitchesBetweenNoDrivesAndTheDriveListAsDrivesComeAndGo()
        {
            var events = new EventAggregator();
            var volumes = new IVolumeInfo[0];
            // The reader returns the captured local, so assigning a new array to volumes changes
            // what the next rescan reports.
            using ( var volumeInfosService = new VolumeInfosService(events, new StorageInfoService(() => volumes)) ) {
                var viewModel = new MainContentViewModel(new WindowManager(), events, volumeInfosService, new LicenseService(events, new WindowManager()));
                // The view model exists before Start, so it also receives the arrivals of the
                // first scan.
                volumeInfosService.Start();
                ((IViewAware) viewModel).AttachView(new object());

                Assert.True(Wait.Until(() => viewModel.Contents is NoDrivesViewModel));
                // A ready HFS+ volume with a mount point is enough to switch to the drive list.
                // Emptying the list again switches back.
                volumes = new IVolumeInfo[] { new VolumeInfo(@"E:\", "HFS+", true, @"E:\") };
                Assert.True(Wait.Until(() => viewModel.Contents is DrivesListViewModel));
                volumes = new IVolumeInfo[0];
                Assert.True(Wait.Until(() => viewModel.Contents is NoDrivesViewModel));
            }
        }
    }
}
