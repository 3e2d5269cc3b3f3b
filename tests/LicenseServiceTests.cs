/*
 * Checks that LicenseService turns property changes of its licence into aggregator messages. Four
 * setters are expected to give one LicenseStateChangedMessage each, and the features setter also
 * gives one LicenseActiveFeaturesChangedMessage.
 */
using System;
using System.Threading;
using Caliburn.Micro;
using IxdefenLicense;
using MainApp.Library;
using MainApp.Messages;
using Xunit;

namespace MacDrive.Tests
{
    public class LicenseServiceTests
    {
        [Fact]
        public void ForwardsStateAndFeatureChangesOnly()
        {
            var events = new EventAggregator();
            var recorder = new MessageRecorder(events);
            var service = new LicenseService(events, new WindowManager());
            // The cast relies on the service opening a MacDriveLicense, whose setters are public
            // and raise PropertyChanged.
            var license = (MacDriveLicense) service.License;

            // Setting State raises IsActive too, which is not forwarded.
            license.State = LicenseState.Active;
            license.ExpirationType = ExpirationType.Time;
            license.ExpirationDate = DateTime.UtcNow.AddDays(3);
            license.HasBeenActivated = true;
            license.ActiveFeatures = (int) LicenseFeatures.Pro;

            Assert.True(Wait.Until(() => recorder.OfType<LicenseStateChangedMessage>().Length == 4 && recorder.OfType<LicenseActiveFeaturesChangedMessage>().Length == 1));
            // After the expected counts appear, the test waits a little longer and counts again.
            // Any late extra message, such as one for IsActive, would then fail it.
            Thread.Sleep(200);
            Assert.Equal(4, recorder.OfType<LicenseStateChangedMessage>().Length);
            Assert.Single(recorder.OfType<LicenseActiveFeaturesChangedMessage>());
        }
    }
}
