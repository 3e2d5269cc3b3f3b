using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using MacDrive;

namespace MainApp.Modules.MountSelector.ViewModels
{
    /// <summary>
    /// Lists the other volumes of the APFS container, or the snapshots of the volume, and mounts the
    /// chosen one in place of the current one. Closes with true once mounted; when mounting fails it
    /// shows the error page and stays open.
    /// </summary>
    class MountWizardViewModel : Screen
    {
        readonly ApfsVolume _apfsVolume;
        readonly bool _snapshots;
        private string _selectedItem;
        private ErrorViewModel _error;

        public MountWizardViewModel(ApfsVolume apfsVolume, bool snapshots)
        {
            _apfsVolume = apfsVolume;
            _snapshots = snapshots;
            this.DisplayName = snapshots ? "Mount a snapshot" : "Mount another volume";
            this.Items = snapshots
                ? apfsVolume.SnapshotsInVolume.Select(snapshot => snapshot.Name).ToList()
                : apfsVolume.VolumesInContainer.Where(volume => volume != apfsVolume.Name).ToList();
            this.SelectedItem = this.Items.FirstOrDefault();
        }

        public IReadOnlyList<string> Items { get; }

        public string SelectedItem
        {
            get { return _selectedItem; }
            set { this.Set(ref _selectedItem, value); }
        }

        public ErrorViewModel Error
        {
            get { return _error; }
            private set { this.Set(ref _error, value); }
        }

        public async Task Mount()
        {
            try
            {
                if (_snapshots)
                {
                    _apfsVolume.MountSnapshot(this.SelectedItem);
                }
                else
                {
                    _apfsVolume.MountVolume(this.SelectedItem);
                }
            }
            catch (Exception exception)
            {
                this.Error = new ErrorViewModel(exception.Message);
                return;
            }
            await this.TryCloseAsync(true);
        }
    }
}
