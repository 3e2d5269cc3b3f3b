/*
 * Chooses what the main area shows: NoDrivesViewModel when there are no supported volumes, and
 * DrivesListViewModel otherwise. It also builds the licence status line and the upgrade prompt.
 * Volume messages re-check the content but replace it only when the has-drives state changes, so a
 * drive list keeps its selection. Licence messages, and a timer aimed at the expiry time, re-run
 * UpdateLicenseInfo. Handlers are subscribed on the UI thread, while the content check itself runs
 * on a worker thread.
 */
using Caliburn.Micro;
using MacDrive;
using MainApp.Library;
using MainApp.Messages;
using IxdefenLicense;
using RocketApp.Attributes;
using StorageInfo;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace MainApp.ViewModels
{
    [PerRequest(null)]
    class MainContentViewModel : Screen, IHandle<VolumeArrivedMessage>, IHandle<VolumeRemovedMessage>, IHandle<LicenseActiveFeaturesChangedMessage>, IHandle<LicenseStateChangedMessage>
    {
        IWindowManager _windowManager;
        IEventAggregator _eventAggregator;
        VolumeInfosService _driveInfosService;
        LicenseService _licenseService;
        /// <summary>
        /// Null unless an active, time-limited licence expires in the future. It is replaced on
        /// each reschedule.
        /// </summary>
        private DispatcherTimer _expiringLicenseUpdateTimer;
        private bool _anyDrives;
        private string _licenseText;
        private string _upgradeText;
        private bool _isLicenseActive;

        public MainContentViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, VolumeInfosService driveInfosService, LicenseService licenseService)
        {
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _driveInfosService = driveInfosService;
            _licenseService = licenseService;
            // Must be set before UpdateLicenseInfo and the timer run, because both read License.
            this.License = licenseService.License;
            this.UpdateLicenseInfo();
            this.StartExpiringLicenseUpdateTimer();
            // Subscribing on the UI thread means the licence handlers update the texts from that
            // thread.
            eventAggregator.SubscribeOnUIThread(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            this.UpdateContentsAsync();
        }

        public ILicense License { get; }

        public bool AnyDrives
        {
            get { return _anyDrives; }
            private set { this.Set(ref _anyDrives, value); }
        }

        private Screen _contents;

        public Screen Contents
        {
            get { return _contents; }
            private set { this.Set(ref _contents, value); }
        }

        public string LicenseText
        {
            get { return _licenseText; }
            private set { this.Set(ref _licenseText, value); }
        }

        public string UpgradeText
        {
            get { return _upgradeText; }
            private set { this.Set(ref _upgradeText, value); }
        }

        public async Task HandleAsync(VolumeArrivedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            await UpdateContentsAsync();
        }

        public async Task HandleAsync(VolumeRemovedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            await UpdateContentsAsync();
        }

        private Task UpdateContentsAsync()
        {
            // Runs on a worker thread and sets Contents from there.
            return Task.Run(() =>
            {
                var previousAnyDrives = this.AnyDrives;
                var newAnyDrives = _driveInfosService.SupportedVolumes.Any();
                // The first call always builds content because Contents starts as null. After
                // that, the screen is rebuilt only when drives appear from none, or all of them go
                // away.
                if (this.Contents != null && previousAnyDrives == newAnyDrives)
                    return;

                this.AnyDrives = newAnyDrives;
                // The cast gives the two branches of the conditional a common type.
                this.Contents = !this.AnyDrives ? (Screen)new NoDrivesViewModel() : new DrivesListViewModel(_windowManager, _eventAggregator, _driveInfosService);
            });
        }

        public Task HandleAsync(LicenseActiveFeaturesChangedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            this.UpdateLicenseInfo();
            return Task.CompletedTask;
        }

        public Task HandleAsync(LicenseStateChangedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            this.UpdateLicenseInfo();
            return Task.CompletedTask;
        }

        /// <summary>
        /// Clicking the licence line opens the activation wizard.
        /// </summary>
        public void ShowLicenseWizard()
        {
            _licenseService.ShowLicenseWizard();
        }

        public bool IsLicenseActive
        {
            get { return _isLicenseActive; }
            private set { this.Set(ref _isLicenseActive, value); }
        }

        private void UpdateLicenseInfo()
        {
            var state = this.License.State;
            switch (state)
            {
                // A missing licence shows a fixed message and marks the licence inactive.
                case LicenseState.Missing:
                    {
                        this.IsLicenseActive = false;
                        this.LicenseText = "Beta has ended";
                        this.UpgradeText = null;
                        break;
                    }
                case LicenseState.Active:
                    {
                        this.IsLicenseActive = true;
                        // Days remaining is fractional. For example, 12.7 days is truncated to 12
                        // in the texts below.
                        if (this.License.ExpirationDate is DateTime expirationDate)
                        {
                            var daysRemaining = (expirationDate - DateTime.UtcNow).TotalDays;
                            // For expiring licences, nothing is assigned when more than 30 days
                            // remain. LicenseText and UpgradeText then keep whatever an earlier
                            // run set.
                            if (((LicenseFeatures)this.License.ActiveFeatures).HasFlag(LicenseFeatures.ExpiringLicense))
                            {
                                if (daysRemaining < 1)
                                {
                                    this.LicenseText = "Less than a day remaining in your license";
                                    this.UpgradeText = null;
                                }
                                else if (daysRemaining <= 30)
                                {
                                    this.LicenseText = $"About {(int)daysRemaining:N0} days remaining in your license";
                                    this.UpgradeText = null;
                                }
                            }
                            else
                            {
                                // Without the expiring-licence feature, the date is treated as a
                                // trial end and the count is always shown.
                                if (daysRemaining < 1)
                                {
                                    this.LicenseText = "Less than a day remaining in trial";
                                    this.UpgradeText = null;
                                }
                                else
                                {
                                    this.LicenseText = $"About {(int)daysRemaining:N0} days remaining in trial";
                                    this.UpgradeText = null;
                                }
                            }
                        }
                        else if (this.License.IsActive && this.License.HasBeenActivated && !this.License.AreProFeaturesEnabled())
                        {
                            this.LicenseText = null;
                            this.UpgradeText = "Get MacDrive 11 Pro";
                        }
                        else
                        {
                            this.LicenseText = null;
                            this.UpgradeText = null;
                        }
                        break;
                    }
                case LicenseState.Expired:
                    {
                        this.IsLicenseActive = false;
                        this.LicenseText = "Your license has expired";
                        this.UpgradeText = null;
                        break;
                    }
                // Any state other than Missing, Active or Expired counts as invalid.
                default:
                    {
                        this.IsLicenseActive = false;
                        this.LicenseText = "Your license is invalid";
                        this.UpgradeText = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// Each timer fires once. Its Tick handler refreshes the texts and then calls this method
        /// again, which stops that timer and may start a new one.
        /// </summary>
        private void StartExpiringLicenseUpdateTimer()
        {
            this._expiringLicenseUpdateTimer?.Stop();
            this._expiringLicenseUpdateTimer = null;

            // Only an active, time-based licence with a future expiry gets a timer. Once the date
            // has passed, no new timer is started.
            if (this.License != null && this.License.State == LicenseState.Active && this.License.ExpirationType == ExpirationType.Time && this.License.State == LicenseState.Active && this.License.ExpirationDate is DateTime expirationDate && expirationDate > DateTime.UtcNow)
            {
                var interval = expirationDate - DateTime.UtcNow;
                // DispatcherTimer rejects intervals longer than Int32.MaxValue milliseconds, about
                // 24.8 days. For example, an expiry 60 days away ticks after about 24.8 days,
                // re-arms, and ticks again, so the texts refresh at those points and at expiry,
                // not daily.
                var maxInterval = TimeSpan.FromMilliseconds(int.MaxValue);
                this._expiringLicenseUpdateTimer = new DispatcherTimer { Interval = interval < maxInterval ? interval : maxInterval };
                this._expiringLicenseUpdateTimer.Tick += (sender, e) =>
                {
                    this.UpdateLicenseInfo();
                    this.StartExpiringLicenseUpdateTimer();
                };
                this._expiringLicenseUpdateTimer.Start();
            }
        }
    }
}
