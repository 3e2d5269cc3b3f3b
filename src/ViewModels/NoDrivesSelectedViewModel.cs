/*
 * Shows how many supported volumes are connected when no drive is selected. The count is
 * recomputed on a worker thread each time the view loads and on every volume arrival or removal
 * message.
 */
using System.Linq;
using System.Threading.Tasks;
using Caliburn.Micro;
using RocketApp.Attributes;
using MainApp.Library;
using MainApp.Messages;
using System;

namespace MainApp.ViewModels
{
    class NoDrivesSelectedViewModel : Screen, IHandle<VolumeArrivedMessage>, IHandle<VolumeRemovedMessage>
    {
        VolumeInfosService _driveInfosService;

        public NoDrivesSelectedViewModel(IEventAggregator eventAggregator, VolumeInfosService driveInfosService)
        {
            _driveInfosService = driveInfosService;
            eventAggregator.SubscribeOnPublishedThread(this);
        }

        public Task HandleAsync(VolumeRemovedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            return this.UpdateAsync();
        }

        public Task HandleAsync(VolumeArrivedMessage message, System.Threading.CancellationToken cancellationToken)
        {
            return this.UpdateAsync();
        }

        protected override void OnViewLoaded(object view)
        {
            base.OnViewLoaded(view);
            this.UpdateAsync();
        }

        private string _countText;

        public string CountText
        {
            get { return _countText; }
            private set { this.Set(ref _countText, value); }
        }

        private Task UpdateAsync()
        {
            return Task.Run(() =>
            {
                var count = _driveInfosService.SupportedVolumes.Count();
                // The plural form depends on the count: 1 gives "1 Mac disk connected" and 0 gives
                // "0 Mac disks connected". N0 adds group separators for the current culture.
                this.CountText = string.Format(count == 1 ? "{0:N0} Mac disk connected" : "{0:N0} Mac disks connected", count);
            });
        }
    }
}
