/*
 * Takes the shell display name and large icon from the volume's first mount point when it is
 * built, then listens on the UI thread for DriveLabelChanged. A message naming any of the volume's
 * mount points makes it re-read the name from the first one. The icon is never re-read.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Media;
using Caliburn.Micro;
using IXDEFEN.Shell;
using MainApp.Messages;
using StorageInfo;

namespace MainApp.ViewModels
{
    /// <summary>
    /// One drive in the list: its shell name and icon, under its group's heading. The name is read
    /// again when the shell reports a label change for its mount point.
    /// </summary>
    class DriveItemViewModel : PropertyChangedBase, IHandle<DriveLabelChanged>
    {
        /// <summary>
        /// Stays null when the volume had no mount point at construction, which leaves Icon and
        /// Name null.
        /// </summary>
        private readonly SHFileInfo _shellInfo;
        private string _name;

        public DriveItemViewModel(IEventAggregator eventAggregator, IVolumeInfo volumeInfo, GroupViewModel group)
        {
            this.VolumeInfo = volumeInfo;
            this.Group = group;
            var mountPoint = volumeInfo.MountPoints.FirstOrDefault();
            if (mountPoint != null)
            {
                _shellInfo = SHFileInfo.ForPath(mountPoint);
                this.Name = _shellInfo.DisplayName;
            }
            eventAggregator.SubscribeOnUIThread(this);
        }

        public IVolumeInfo VolumeInfo { get; }

        public GroupViewModel Group { get; }

        public ImageSource Icon
        {
            get { return _shellInfo?.LargeIcon; }
        }

        public string Name
        {
            get { return _name; }
            private set { this.Set(ref _name, value); }
        }

        public Task HandleAsync(DriveLabelChanged message, CancellationToken cancellationToken)
        {
            if (this.VolumeInfo.MountPoints.Contains(message.MountPoint))
            {
                // Reached only when Contains matched, so MountPoints is not empty and First cannot
                // throw.
                this.Name = SHFileInfo.ForPath(this.VolumeInfo.MountPoints.First()).DisplayName;
            }
            return Task.CompletedTask;
        }
    }
}
