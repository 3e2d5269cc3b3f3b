/*
 * Shows the details of one volume: its name, icon, file system (with encryption and RAID notes),
 * free space, how full it is, file and folder counts, and the current APFS volume or snapshot. The
 * constructor works out encryption once and starts two background loads. UpdateAsync fills in the
 * name, icon and format, and UpdateSizeInfoAsync fills in the size figures. The size figures are
 * refreshed again by a five-minute timer, when the window comes to the foreground and when this
 * volume's label changes. ChangeVolume and ChangeSnapshot open a wizard on the shared _apfsVolume
 * and then re-read the current source. UnmountImage asks the process that mounted an image to
 * close.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;
using System.Threading.Tasks;
using Caliburn.Micro;
using RocketApp.Attributes;
using StorageInfo;
using IXDEFEN.Shell;
using IXDEFEN.Helpers;
using MacDrive;
using MainApp.Library;
using MainApp.Library.Native;
using MainApp.Messages;
using MainApp.Modules.MountSelector.ViewModels;

namespace MainApp.ViewModels
{
    /// <summary>
    /// Subscribed on the UI thread, so the label-change and foreground handlers run there, while
    /// the loads they start run on worker threads.
    /// </summary>
    class DriveDetailsViewModel : Screen, IHandle<DriveLabelChanged>, IHandle<WindowEnteredForeground>
    {
        IWindowManager _windowManager;
        IVolumeInfo _volumeInfo;
        /// <summary>
        /// Set only when the ApfsVolume constructor succeeds in UpdateCurrentVolumeAndSnapshot. If
        /// that constructor throws, the field keeps its previous value, which is null on the first
        /// call, and it is passed on as is to the wizard.
        /// </summary>
        private ApfsVolume _apfsVolume;
        private string _currentSource;
        private double _fullRatio;
        private string _name;
        private string _size;
        private string _format;
        private ImageSource _icon;
        private string _fileAndFoldersCounts;
        private bool _fileAndFoldersCountsVisible;
        private bool _canChangeVolumes;
        private string _changeVolumesText;
        private bool _canChangeSnapshots;
        private string _changeSnapshotsText;
        private bool _canChangeVolumesOrSnapshots;

        public DriveDetailsViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, IVolumeInfo volumeInfo)
        {
            _windowManager = windowManager;
            _volumeInfo = volumeInfo;
            eventAggregator.SubscribeOnUIThread(this);
            // MountPoint is tested first so File.GetAttributes is never given null. The flag is
            // computed once, so the volume must already be mounted when the view model is built.
            this.IsEncrypted = this.MountPoint != null && this.IsApfs && File.GetAttributes(this.MountPoint).HasFlag(FileAttributes.Encrypted);
            // Started without awaiting, so the constructor returns before any values arrive. It
            // must come after IsEncrypted is set, because UpdateAsync reads that flag to build the
            // format text.
            this.UpdateAsync();
        }

        public bool IsApfs
        {
            // Exact, case-sensitive comparison against the file system name reported by the volume
            // info.
            get { return _volumeInfo.FileSystemName == "APFS"; }
        }

        public bool IsHfsVariant
        {
            // Builds a new array on each call and matches names exactly, so a name such as "hfs+"
            // in lower case does not count.
            get { return new string[] { "HFS", "HFS+", "HFSJ", "HFSX" }.Contains(_volumeInfo.FileSystemName); }
        }

        public bool CanRepair
        {
            // Repair is offered only for HFS-family volumes that are not mounted from a disk
            // image.
            get { return this.IsHfsVariant && !this.CanUnmountImage; }
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            // Re-reads the container and snapshot state each time the view loads, as well as after
            // each wizard closes.
            this.UpdateCurrentVolumeAndSnapshot();
            // Size and file counts go stale as files change, so they are refreshed every five
            // minutes. A new timer is created on each view load; it runs only while that view is loaded.
            var timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(5) };
            // The task returned by UpdateSizeInfoAsync is discarded, so a failure inside it is not
            // seen here.
            timer.Tick += (sender, e) => { this.UpdateSizeInfoAsync(); };
            timer.Start();
            ((System.Windows.FrameworkElement)view).Unloaded += (sender, e) => { timer.Stop(); };
            ((System.Windows.FrameworkElement)view).Loaded += (sender, e) => { timer.Start(); };
        }

        /// <summary>
        /// Any exception inside the try block is swallowed. The flags and texts then keep their
        /// earlier values, but CurrentSource is still reassigned afterwards.
        /// </summary>
        private void UpdateCurrentVolumeAndSnapshot()
        {
            try
            {
                _apfsVolume = new ApfsVolume(_volumeInfo);
                // The count excludes this volume itself. A container holding 3 volumes gives 2,
                // shown as "2 other volumes"; a lone volume gives 0, which disables switching.
                var otherCount = _apfsVolume.VolumesInContainer.Count() - 1;
                this.CanChangeVolumes = otherCount > 0;
                this.ChangeVolumesText = string.Format(otherCount == 1 ? "{0:N0} other volume" : "{0:N0} other volumes", otherCount);
                var snapshotCount = _apfsVolume.SnapshotsInVolume.Count();
                // Switching needs at least two snapshots. With exactly one, the text reads "1
                // snapshot" but CanChangeSnapshots stays false.
                this.CanChangeSnapshots = snapshotCount > 1;
                this.ChangeSnapshotsText = string.Format(snapshotCount == 1 ? "{0:N0} snapshot" : "{0:N0} snapshots", snapshotCount);
                this.CanChangeVolumesOrSnapshots = this.CanChangeVolumes || this.CanChangeSnapshots;
            }
            catch { }
            // Runs even after a failure above. The current snapshot name takes priority, then the
            // source of an imaged volume, and otherwise null.
            this.CurrentSource = _apfsVolume?.CurrentSnapshot?.Name ?? (_volumeInfo as IImagedVolumeInfo)?.Source;
        }

        public string CurrentSource
        {
            get { return _currentSource; }
            private set { this.Set(ref _currentSource, value); }
        }

        /// <summary>
        /// Fire-and-forget: the first task runs on a worker thread. If the volume has no mount
        /// point, Name, Icon and Format stay null.
        /// </summary>
        private void UpdateAsync()
        {
            Task.Run(() =>
            {
                var mountPoint = _volumeInfo.MountPoints.FirstOrDefault();
                if (mountPoint != null)
                {
                    SHFileInfo info = SHFileInfo.ForPath(mountPoint);
                    this.Icon = info.LargeIcon;
                    this.Name = info.DisplayName;

                    string fileSystem;
                    if (this.IsEncrypted)
                    {
                        fileSystem = string.Format("{0} (encrypted)", _volumeInfo.FileSystemName);
                    }
                    else
                    {
                        fileSystem = _volumeInfo.FileSystemName;
                    }
                    // The RAID notes are appended after any encryption note. A result gives
                    // something like "APFS (encrypted) (Apple RAID - x)", where x is the resource
                    // string for the level.
                    var raidInfo = RAIDVolume.TryGetRaidVolume(mountPoint);
                    if (raidInfo != null)
                    {
                        if (raidInfo.Value.Style == RAID_STYLE.AppleRAID)
                        {
                            // The resource key is built from the RAID level, for example
                            // "RAIDLevel_" followed by the level value. If the key is missing,
                            // GetString returns null and the level shows as empty text.
                            fileSystem = string.Format("{0} (Apple RAID - {1})", fileSystem, Properties.Resources.ResourceManager.GetString($"RAIDLevel_{raidInfo.Value.Level}"));
                        }
                        else
                        {
                            fileSystem = string.Format("{0} (SoftRAID - {1})", fileSystem, Properties.Resources.ResourceManager.GetString($"RAIDLevel_{raidInfo.Value.Level}"));
                        }
                    }
                    this.Format = fileSystem;
                }
            });

            // Runs in parallel with the task above, not after it, so the size may appear before
            // the name.
            this.UpdateSizeInfoAsync();
        }

        private Task UpdateSizeInfoAsync()
        {
            return Task.Run(() =>
            {
                this.Size = string.Format("{0} free of {1}", ByteSize.ToString(_volumeInfo.AvailableFreeSpace), ByteSize.ToString(_volumeInfo.Capacity));
                // The cast makes the division floating-point. For example, a capacity of 500 GB
                // with 125 GB free gives 375 / 500 = 0.75.
                this.FullRatio = (double)(_volumeInfo.Capacity - _volumeInfo.AvailableFreeSpace) / _volumeInfo.Capacity;
                // May yield an empty string (nothing to show) or null (the count failed). The
                // FileAndFoldersCounts setter hides the line in both cases.
                this.FileAndFoldersCounts = this.GetFileAndFoldersCounts();
            });
        }

        public string Path
        {
            get { return _volumeInfo.Path; }
        }

        /// <summary>
        /// Null when the volume is not mounted; the constructor and UpdateAsync both check for
        /// this.
        /// </summary>
        public string MountPoint
        {
            get { return _volumeInfo.MountPoints.FirstOrDefault(); }
        }

        public bool IsEncrypted { get; }

        public double FullRatio
        {
            get { return _fullRatio; }
            private set { this.Set(ref _fullRatio, value); }
        }

        public string Name
        {
            get { return _name; }
            private set { this.Set(ref _name, value); }
        }

        public string Size
        {
            get { return _size; }
            private set { this.Set(ref _size, value); }
        }

        public string Format
        {
            get { return _format; }
            private set { this.Set(ref _format, value); }
        }

        public ImageSource Icon
        {
            get { return _icon; }
            private set { this.Set(ref _icon, value); }
        }

        public string FileAndFoldersCounts
        {
            get { return _fileAndFoldersCounts; }
            private set
            {
                this.Set(ref _fileAndFoldersCounts, value);
                // Visibility is derived from the text every time it is set, so it never has to be
                // set separately.
                this.FileAndFoldersCountsVisible = !String.IsNullOrEmpty(value);
            }
        }

        public bool FileAndFoldersCountsVisible
        {
            get { return _fileAndFoldersCountsVisible; }
            private set { this.Set(ref _fileAndFoldersCountsVisible, value); }
        }

        /// <summary>
        /// Counts are only read for Mac volumes; any other volume gives an empty string. Any
        /// exception gives null. The plural forms are chosen per count, for example 1 file and 3
        /// folders gives "1 file in 3 folders".
        /// </summary>
        private string GetFileAndFoldersCounts()
        {
            try
            {
                long fileCount, folderCount;

                if (_volumeInfo.IsMacVolume())
                {
                    var macVolume = MacVolume.FromVolumeInfo(_volumeInfo);
                    fileCount = macVolume.FileCount;
                    folderCount = macVolume.FolderCount;
                }
                else
                {
                    return String.Empty;
                }

                // An empty volume, or one that reports no counts, shows nothing rather than "0
                // files in 0 folders".
                if (fileCount == 0 && folderCount == 0)
                {
                    return String.Empty;
                }
                if (fileCount == 1 && folderCount == 1)
                {
                    return String.Format("{0:N0} file in {1:N0} folder", fileCount, folderCount);
                }
                if (fileCount == 1)
                {
                    return String.Format("{0:N0} file in {1:N0} folders", fileCount, folderCount);
                }
                if (folderCount == 1)
                {
                    return String.Format("{0:N0} files in {1:N0} folder", fileCount, folderCount);
                }
                return String.Format("{0:N0} files in {1:N0} folders", fileCount, folderCount);
            }
            catch
            {
                return null;
            }
        }

        public Task HandleAsync(WindowEnteredForeground message, System.Threading.CancellationToken cancellationToken)
        {
            // Coming back to the foreground refreshes only the size and count figures, not the
            // name or format.
            return this.UpdateSizeInfoAsync();
        }

        public Task HandleAsync(DriveLabelChanged message, System.Threading.CancellationToken cancellationToken)
        {
            // Ignores label changes on other volumes. The new name is read from this volume's
            // first mount point, which need not be the mount point in the message.
            if (_volumeInfo.MountPoints.Contains(message.MountPoint))
            {
                SHFileInfo info = SHFileInfo.ForPath(_volumeInfo.MountPoints.First());
                this.Name = info.DisplayName;
                // Not awaited, so the handler finishes before the size figures are refreshed.
                this.UpdateSizeInfoAsync();
            }
            return Task.CompletedTask;
        }

        public bool CanChangeVolumes
        {
            get { return _canChangeVolumes; }
            private set { this.Set(ref _canChangeVolumes, value); }
        }

        public string ChangeVolumesText
        {
            get { return _changeVolumesText; }
            private set { this.Set(ref _changeVolumesText, value); }
        }

        public bool CanChangeSnapshots
        {
            get { return _canChangeSnapshots; }
            private set { this.Set(ref _canChangeSnapshots, value); }
        }

        public string ChangeSnapshotsText
        {
            get { return _changeSnapshotsText; }
            private set { this.Set(ref _changeSnapshotsText, value); }
        }

        public bool CanChangeVolumesOrSnapshots
        {
            get { return _canChangeVolumesOrSnapshots; }
            private set { this.Set(ref _canChangeVolumesOrSnapshots, value); }
        }

        /// <summary>
        /// The false argument is the only difference from ChangeSnapshot. After the dialog closes,
        /// the volume and snapshot state is read again so the texts match whatever the user picked.
        /// </summary>
        public async Task ChangeVolume()
        {
            var model = new MountWizardViewModel(_apfsVolume, false);
            await _windowManager.ShowDialogAsync(model);
            this.UpdateCurrentVolumeAndSnapshot();
        }

        public async Task ChangeSnapshot()
        {
            var model = new MountWizardViewModel(_apfsVolume, true);
            await _windowManager.ShowDialogAsync(model);
            this.UpdateCurrentVolumeAndSnapshot();
        }

        public bool CanUnmountImage
        {
            get { return _volumeInfo is IImagedVolumeInfo; }
        }

        /// <summary>
        /// Assumes an imaged volume, since the cast result is used without a null check. Posts
        /// WM_CLOSE to the first top-level window that belongs to the mounting process and returns
        /// at once, without waiting for the image to be unmounted.
        /// </summary>
        public void UnmountImage()
        {
            int mountingProcessID = (_volumeInfo as IImagedVolumeInfo).ProcessID;

            NativeMethods.EnumWindows(new NativeMethods.EnumWindowsCallback((hwnd, lParam) =>
            {
                int windowProcessID;
                NativeMethods.GetWindowThreadProcessId(hwnd, out windowProcessID);
                if (windowProcessID == mountingProcessID)
                {
                    const uint WM_CLOSE = 0x0010;
                    NativeMethods.PostMessage(hwnd, WM_CLOSE, IntPtr.Zero, IntPtr.Zero);
                    return false; // stop enumerating
                }
                return true; // keep enumerating
            }), IntPtr.Zero);
        }
    }
}
