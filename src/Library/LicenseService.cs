/*
 * Opens the license once when constructed and turns its property changes into two kinds of
 * event-aggregator messages. It also shows an activation wizard on demand. When the license cannot
 * be opened, License stays null: no messages are published and ShowLicenseWizard returns false.
 */
using MacDrive;
using IxdefenLicense;
using IxdefenLicenseFlow;
using RocketApp;
using RocketApp.Attributes;
using System;
using System.ComponentModel;
using Caliburn.Micro;

namespace MainApp.Library
{
    [Singleton]
    class LicenseService : IBackgroundService, IDisposable
    {
        readonly IEventAggregator _eventAggregator;
        readonly IWindowManager _windowManager;
        public LicenseService(IEventAggregator eventAggregator, IWindowManager windowManager)
        {
            _eventAggregator = eventAggregator;
            _windowManager = windowManager;

            // TryOpen may return null, and every member below checks for that.
            License = MacDriveLicense.TryOpen();

            if ( License != null ) {
                License.PropertyChanged += License_PropertyChanged;
            }
        }

        ~LicenseService()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose and the finalizer run the same body. It disposes the license and clears the
        /// property, so a second call finds null and does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(disposing: true);
            // Skips the finalizer once cleanup has already run.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            License?.Dispose();
            License = null;
        }

        public void Start()
        {
            // Already started.
        }

        private void License_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // State, expiration and activation changes map to one shared message instance.
            // ActiveFeatures maps to another, and every other property is ignored. Messages are
            // published on a background thread.
            switch ( e.PropertyName ) {
                case nameof(ILicense.State):
                case nameof(ILicense.ExpirationType):
                case nameof(ILicense.ExpirationDate):
                case nameof(ILicense.HasBeenActivated):
                    _eventAggregator.PublishOnBackgroundThreadAsync(Messages.LicenseStateChangedMessage.Instance);
                    break;
                case nameof(ILicense.ActiveFeatures):
                    _eventAggregator.PublishOnBackgroundThreadAsync(Messages.LicenseActiveFeaturesChangedMessage.Instance);
                    break;
            }
        }

        public ILicense License { get; private set; }

        public bool ShowLicenseWizard()
        {
            if ( License != null ) {

                // The license is refreshed first, so the wizard starts from current state.
                License.Refresh();

                var windowManager = IoC.Get<IWindowManager>();

                var wizardViewModel = LicenseWizard.CreateWizardViewModel(License, new MacDrive.LicenseProductInformation());

                wizardViewModel.Title = "Activate MacDrive 11";
                wizardViewModel.Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"pack://application:,,,/Resources/MacDrive-icon.ico"));

                // Result blocks the calling thread until the dialog closes. Only a true result
                // returns true; false or no result returns false.
                var licensingResult = windowManager.ShowDialogAsync(wizardViewModel).Result;

                if ( licensingResult.HasValue ) {
                    return licensingResult.Value;
                }
            }

            return false;
        }
    }
}
