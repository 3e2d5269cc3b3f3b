/*
 * The window-level view model: it holds the main content and a logo chosen from the licence. The
 * logo is rebuilt on licence state and feature messages. When the view is attached, it may show
 * the intro window and clears the first-run setting.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Caliburn.Micro;
using MacDrive;
using MainApp.Library;
using MainApp.Messages;
using IxdefenLicense;
using RocketApp.Attributes;
using StorageInfo;

namespace MainApp.ViewModels
{
    [PerRequest(null)]
    class MainWindowViewModel : Screen, IHandle<LicenseActiveFeaturesChangedMessage>, IHandle<LicenseStateChangedMessage>
    {
        IWindowManager _windowManager;

        public MainWindowViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, LicenseService licenseService, MainContentViewModel contents)
        {
            _windowManager = windowManager;
            this.License = licenseService.License;
            this.Contents = contents;
            this.UpdateLogo();
            // Handlers run on the thread that publishes the message, which can be a worker thread.
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        private void UpdateLogo()
        {
            var uriPart = "logo-generic";
            // Three cases: the generic logo unless the licence is active and has been activated,
            // then the pro or standard logo depending on pro features.
            if (this.License.IsActive && this.License.HasBeenActivated)
            {
                if (License.AreProFeaturesEnabled())
                {
                    uriPart = "logo-pro";
                }
                else
                {
                    uriPart = "logo-standard";
                }
            }
            var source = new BitmapImage(new Uri($"pack://application:,,,/MacDrive;component/Resources/{uriPart}.png"));
            // Freezing makes the bitmap immutable and usable from any thread. This matters because
            // UpdateLogo can run on a publisher's worker thread.
            source.Freeze();
            this.CurrentLogo = source;
        }

        protected override void OnViewAttached(object view, object context)
        {
            base.OnViewAttached(view, context);
            this.ShowIntroIfNeeded();
            // The flag is cleared and saved on the first attach, so later attaches and later runs
            // see false.
            if (Properties.Settings.Default.IsFirstRun)
            {
                Properties.Settings.Default.IsFirstRun = false;
                Properties.Settings.Default.Save();
            }
        }

        private ImageSource _currentLogo;

        public ImageSource CurrentLogo
        {
            get { return _currentLogo; }
            private set { this.Set(ref _currentLogo, value); }
        }

        private void ShowIntroIfNeeded()
        {
            if (IntroWindowHelper.ShouldShowAutomatically)
            {
                // The hop to a worker thread and back lets OnViewAttached return before the intro
                // window opens on the UI thread.
                Task.Run(() =>
                {
                    this.OnUIThread(() =>
                    {
                        IntroWindowHelper.Show(_windowManager);
                    });
                });
            }
        }

        public Task HandleAsync(LicenseActiveFeaturesChangedMessage message, CancellationToken cancellationToken)
        {
            this.UpdateLogo();
            return Task.CompletedTask;
        }

        public Task HandleAsync(LicenseStateChangedMessage message, CancellationToken cancellationToken)
        {
            this.UpdateLogo();
            return Task.CompletedTask;
        }

        public ILicense License { get; }
        public MainContentViewModel Contents { get; }
    }
}
