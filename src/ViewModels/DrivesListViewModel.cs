/*
 * Keeps a list of drive items in step with the supported volumes and shows details for the
 * selected one. A refresh runs when the view loads and on every volume arrival or removal message.
 * The volume list is read on a worker thread, then compared and applied on the UI thread. Only
 * drives that disappeared are removed and only new ones are appended, so existing items and the
 * current selection survive. Changing the selection swaps DetailsContent between a new
 * DriveDetailsViewModel and a NoDrivesSelectedViewModel.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using RocketApp.Attributes;
using Caliburn.Micro;
using StorageInfo;
using MainApp.Library;
using MainApp.Messages;
using MainApp.Modules.MountSelector.ViewModels;
using System.Collections.Generic;

namespace MainApp.ViewModels
{
    class DrivesListViewModel : Screen, IHandle<VolumeArrivedMessage>, IHandle<VolumeRemovedMessage>
    {
        /// <summary>
        /// Changed only inside OnUIThread, because a WPF-bound ObservableCollection must be
        /// modified on the UI thread.
        /// </summary>
        public ObservableCollection<DriveItemViewModel> Drives { get; } = new ObservableCollection<DriveItemViewModel>();

        private DriveItemViewModel _selectedDrive;
        IWindowManager _windowManager;
        IEventAggregator _eventAggregator;
        VolumeInfosService _driveInfosService;

        public DrivesListViewModel(IWindowManager windowManager, IEventAggregator eventAggregator, VolumeInfosService driveInfosService)
        {
            _windowManager = windowManager;
            _eventAggregator = eventAggregator;
            _driveInfosService = driveInfosService;
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            UpdateDriveListAsync();
        }

        public DriveItemViewModel SelectedDrive
        {
            get { return _selectedDrive; }
            set
            {
                // Clearing the selection shows the count of Mac disks instead of a drive's details.
                this.Set(ref _selectedDrive, value);
                // The details screen is rebuilt on every call of this setter, even when the value
                // is unchanged, because the result of Set is not checked.
                this.DetailsContent = (this.SelectedDrive != null) ? (Screen)new DriveDetailsViewModel(_windowManager, _eventAggregator, this.SelectedDrive.VolumeInfo) : new NoDrivesSelectedViewModel(_eventAggregator, _driveInfosService);
            }
        }

        private Screen _detailsContent;

        public Screen DetailsContent
        {
            get { return _detailsContent; }
            private set { this.Set(ref _detailsContent, value); }
        }

        private Task UpdateDriveListAsync()
        {
            return Task.Run(() =>
            {
                // Read off the UI thread, then handed to the UI thread for the comparison.
                var currentVolumes = _driveInfosService.SupportedVolumes;
                this.OnUIThread(() =>
                {
                    var currentModels = this.Drives.Select(vm => vm.VolumeInfo).ToList();

                    // Except relies on the volume infos' equality and removes duplicates. A volume
                    // whose info compares equal to an existing one keeps its item.
                    var disappearedVolumes = currentModels.Except(currentVolumes).ToList();
                    var appearedVolumes = currentVolumes.Except(currentModels).ToList();

                    foreach (var driveToRemove in disappearedVolumes)
                    {
                        var model = this.Drives.FirstOrDefault(d => d.VolumeInfo.Equals(driveToRemove));
                        if (model != null)
                            this.Drives.Remove(model);
                    }
                    // New group objects are made on each refresh, so items added in different
                    // refreshes hold different group instances, even when the names match. Both
                    // groups use sort value 0.
                    var macGroup = new GroupViewModel("Mac volumes", 0);
                    var imageGroup = new GroupViewModel("Disk images", 0);
                    foreach (var driveinfo in appearedVolumes)
                    {
                        var model = new DriveItemViewModel(_eventAggregator, driveinfo, driveinfo is IImagedVolumeInfo ? imageGroup : macGroup);
                        this.Drives.Add(model);
                    }

                    // Picks the first drive only when nothing is selected, so a choice the user
                    // has made is kept.
                    if (this.SelectedDrive == null)
                        this.SelectedDrive = this.Drives.FirstOrDefault();
                });
            });
        }

        public Task HandleAsync(VolumeRemovedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            return UpdateDriveListAsync();
        }

        public Task HandleAsync(VolumeArrivedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            return UpdateDriveListAsync();
        }
    }
}
