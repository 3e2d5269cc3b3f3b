/*
 * Combines disk-image volumes and storage volumes into one stream of event-aggregator messages.
 * Arrivals are sent only for supported file systems, while departures always go out. It also
 * offers a merged snapshot of current supported volumes. Start subscribes to both sources and then
 * starts each one.
 */
using MainApp.Messages;
using RocketApp;
using RocketApp.Attributes;
using StorageInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using Caliburn.Micro;

namespace MainApp.Library
{
    [Singleton]
    class VolumeInfosService : RocketHelpers.Disposable, IBackgroundService
    {
        readonly IEventAggregator _eventAggregator;
        readonly IStorageInfoService _storageInfoService;
        readonly ImagedVolumesService _imagedVolumesService;

        public VolumeInfosService(IEventAggregator eventAggregator, IStorageInfoService storageInfoService)
        {
            _eventAggregator = eventAggregator;
            _storageInfoService = storageInfoService;
            // This service creates the imaged-volume source and owns it. Dispose also disposes the
            // injected storage service through a cast, which throws if that service is not
            // IDisposable.
            _imagedVolumesService = new ImagedVolumesService();
        }

        protected override void Dispose(bool disposing)
        {
            _imagedVolumesService.Dispose();
            ((IDisposable) _storageInfoService).Dispose();
        }

        public void Start()
        {
            // Handlers are attached before each Start, so volumes found during the initial scans
            // also produce messages.
            _imagedVolumesService.VolumeArrived += OnVolumeInfoArrived;
            _imagedVolumesService.VolumeDeparted += OnVolumeInfoDeparted;
            _imagedVolumesService.Start();

            _storageInfoService.VolumeInfos.VolumeInfoArrived += OnVolumeInfoArrived;
            _storageInfoService.VolumeInfos.VolumeInfoDeparted += OnVolumeInfoDeparted;
            _storageInfoService.Start();
        }

        private void OnVolumeInfoDeparted(object sender, VolumeInfoEventArgs e)
        {
            // No support check is made, so subscribers may receive removals for volumes whose
            // arrival was never published.
            _eventAggregator.PublishOnCurrentThreadAsync(new VolumeRemovedMessage(e.VolumeInfo));
        }

        private void OnVolumeInfoArrived(object sender, VolumeInfoEventArgs e)
        {
            if ( !IsSupported(e.VolumeInfo) ) {
                return;
            }

            // Published on the raising thread, which for disk images is the watcher's pool thread.
            _eventAggregator.PublishOnCurrentThreadAsync(new VolumeArrivedMessage(e.VolumeInfo));
        }

        bool IsSupported(IVolumeInfo volumeInfo)
        {
            // Matching is exact and case-sensitive. For example, "APFS" passes, while "apfs" or
            // "NTFS" does not.
            var supportedFilesystems = new[]
            {
                "HFS",
                "HFS+",
                "HFSJ",
                "HFSX",
                "HFSXJ",
                "APFS",
            };


            return supportedFilesystems.Contains(volumeInfo.FileSystemName);
        }

        public IEnumerable<IVolumeInfo> SupportedVolumes {
            get {
                // Storage volumes must be ready, mounted and supported. Imaged volumes are
                // appended without any of those checks, and ToList takes a snapshot.
                return _storageInfoService.VolumeInfos.Where(v => v.IsReady && v.MountPoints.Any())
                    .Where(v => IsSupported(v))
                    .Concat(_imagedVolumesService.ImagedVolumes).ToList();
            }
        }
    }
}
