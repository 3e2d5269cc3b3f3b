/*
 * Tracks mounted disk images by watching a temp folder for mounted-*.xml files, each parsed into
 * an ImagedVolumeInfo. Every folder change rescans the whole folder and diffs the result against
 * the stored set. The diff raises VolumeDeparted for entries that have gone and VolumeArrived for
 * new ones. Start must run before any events fire, and Dispose stops the watching. Scans run under
 * a machine-wide named mutex, so they never overlap with other holders of that mutex.
 */
using StorageInfo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RocketHelpers;

namespace MainApp.Library
{
    class ImagedVolumesService : Disposable
    {
        /// <summary>
        /// Guards _imagedVolumes between watcher callbacks, which run on pool threads, and the
        /// ImagedVolumes getter.
        /// </summary>
        readonly object _lock = new object();
        /// <summary>
        /// Depends on ImagedVolumeInfo equality. The bool returned by Add and Remove decides
        /// whether an event is raised, so an equal volume is never announced twice.
        /// </summary>
        readonly HashSet<ImagedVolumeInfo> _imagedVolumes = new HashSet<ImagedVolumeInfo>();
        FileSystemWatcher _tempFolderWatcher;
        static readonly string _tempFolderPath = Path.Combine(Path.GetTempPath(), "ixdefen.macdrive.disk-images");

        public ImagedVolumesService()
        {
        }

        protected override void Dispose(bool disposing)
        {
            _tempFolderWatcher?.Dispose();
            _tempFolderWatcher = null;
        }

        /// <summary>
        /// Blocks with no timeout until the "Global\" mutex is free across all sessions. A mutex
        /// can only be released by the thread that owns it, so the returned object must be disposed
        /// on the calling thread; the using blocks here do that.
        /// </summary>
        IDisposable AcquireMutex()
        {
            var mutex = new System.Threading.Mutex(initiallyOwned: false, "Global\\macdrive.dmgmounter.mount");
            try {
                mutex.WaitOne();
            } catch ( System.Threading.AbandonedMutexException ) {
                // Its last owner ended without releasing it; this thread owns it now.
            }
            return new MutexOwnership(mutex);
        }

        /// <summary>
        /// Releases the mutex on the thread that acquired it, then closes it.
        /// </summary>
        sealed class MutexOwnership : Disposable
        {
            readonly System.Threading.Mutex _mutex;

            public MutexOwnership(System.Threading.Mutex mutex)
            {
                _mutex = mutex;
            }

            protected override void Dispose(bool disposing)
            {
                // Release comes before Dispose because a closed handle can no longer be released.
                _mutex.ReleaseMutex();
                _mutex.Dispose();
            }
        }

        public void Start()
        {
            // The watcher is turned on before the first scan while the mutex is held. A file
            // created during the scan still raises an event, and that handler waits on the mutex
            // until Start finishes.
            using(AcquireMutex())
            {
                // FileSystemWatcher throws if its directory does not exist, so the folder is
                // created first.
                if ( !Directory.Exists(_tempFolderPath) ) {
                    Directory.CreateDirectory(_tempFolderPath);
                }

                _tempFolderWatcher = new FileSystemWatcher(_tempFolderPath, "mounted-*.xml");
                // Only file-name changes (create, delete, rename) are reported, not content
                // writes.
                _tempFolderWatcher.NotifyFilter = NotifyFilters.FileName;
                // Created and Deleted share one handler, which ignores e and rescans the whole
                // folder.
                _tempFolderWatcher.Created += TempFolderWatcher_Changed;
                _tempFolderWatcher.Deleted += TempFolderWatcher_Changed;
                _tempFolderWatcher.EnableRaisingEvents = true;

                // Initial volumes raise VolumeArrived, so handlers must be attached before Start
                // to see them.
                foreach ( var volume in GetCurrentImagedVolumes() ) {
                    OnImagedVolumeAdded(volume);
                }
            }
        }

        /// <summary>
        /// A lazy iterator: files are touched only while it is enumerated, and both callers
        /// enumerate it inside the mutex.
        /// </summary>
        IEnumerable<ImagedVolumeInfo> GetCurrentImagedVolumes()
        {
            foreach ( var filePath in Directory.EnumerateFiles(_tempFolderPath, "mounted-*.xml", SearchOption.TopDirectoryOnly) ) {
                try {
                    // The file is deleted first. If the delete succeeds, the file is skipped, so
                    // only files the delete could not remove are read.
                    File.Delete(filePath);

                    if ( !File.Exists(filePath) ) {
                        continue;
                    }
                } catch { }

                // FileShare.Delete lets the file be deleted while it is being read here. A file that
                // can't be opened or read yet, because it is still being written, is skipped until
                // the next scan.
                ImagedVolumeInfo volume;
                try {
                    using ( var documentStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Delete) ) {
                        var document = XDocument.Load(documentStream);
                        volume = new ImagedVolumeInfo(document);
                    }
                } catch {
                    continue;
                }
                // yield return sits outside the try because C# does not allow it inside a try that
                // has a catch.
                yield return volume;
            }
        }

        void TempFolderWatcher_Changed(object sender, FileSystemEventArgs e)
        {
            using(AcquireMutex())
            {
                lock(_lock) {
                    // ToArray reads the folder once, so both diffs below work from the same scan.
                    var currentImagedVolumes = GetCurrentImagedVolumes().ToArray();
                    // snapshot the current state so that Enumerable.Except works reliably
                    var previousImagedVolumes = new List<ImagedVolumeInfo>(_imagedVolumes);

                    // For example, if the previous set is {A,B} and the current scan is {B,C}, A
                    // is removed and raises Departed, and C is added and raises Arrived.
                    var removedVolumes = previousImagedVolumes.Except(currentImagedVolumes);
                    var addedVolumes = currentImagedVolumes.Except(previousImagedVolumes);

                    foreach ( var removedVolume in removedVolumes ) {
                        if ( _imagedVolumes.Remove(removedVolume) ) {
                            // Events are raised on the watcher's pool thread while both the mutex
                            // and _lock are held.
                            VolumeDeparted?.Invoke(this, new VolumeInfoEventArgs(removedVolume));
                        }
                    }

                    foreach ( var addedVolume in addedVolumes ) {
                        if ( _imagedVolumes.Add(addedVolume) ) {
                            VolumeArrived?.Invoke(this, new VolumeInfoEventArgs(addedVolume));
                        }
                    }
                }
            }
        }

        public IEnumerable<IVolumeInfo> ImagedVolumes {
            get {
                lock (_lock) {
                    // Returns a copy, so callers can enumerate it without holding the lock.
                    return new List<ImagedVolumeInfo>(_imagedVolumes);
                }
            }
        }

        public event EventHandler<VolumeInfoEventArgs> VolumeArrived;
        public event EventHandler<VolumeInfoEventArgs> VolumeDeparted;

        /// <summary>
        /// Used only by the initial scan in Start; it never raises VolumeDeparted.
        /// </summary>
        void OnImagedVolumeAdded(ImagedVolumeInfo imagedVolumeInfo)
        {
            lock(_lock) {
                if ( _imagedVolumes.Add(imagedVolumeInfo) ) {
                    VolumeArrived?.Invoke(this, new VolumeInfoEventArgs(imagedVolumeInfo));
                }
            }
        }
    }
}
