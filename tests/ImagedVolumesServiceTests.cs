/*
 * Checks how ImagedVolumesService handles mounted-*.xml files in a shared temp folder. Each test
 * writes such files and uses chattr's immutable flag to make one undeletable, much as the mounter
 * holding a file open blocks deletion on Windows. It then starts the service and checks which
 * files survive, which volumes VolumeArrived and VolumeDeparted report, and what ImagedVolumes
 * holds. The mutex test holds a named global mutex on another thread and checks that Start waits
 * for it. Every test clears the flag and deletes its file in finally, because an immutable file
 * left behind would be seen by the next run and could not be removed.
 */
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MainApp.Library;
using StorageInfo;
using Xunit;

namespace MacDrive.Tests
{
    public class ImagedVolumesServiceTests
    {
        /// <summary>
        /// All three tests share this folder. Parallel runs are turned off for the whole assembly,
        /// so one test's files never appear during another.
        /// </summary>
        static readonly string _folder = Path.Combine(Path.GetTempPath(), "ixdefen.macdrive.disk-images");

        static string WriteImageFile(string name, string source, int processID)
        {
            Directory.CreateDirectory(_folder);
            var path = Path.Combine(_folder, name);
            // The mount point and file system are the same in every file, so two written volumes
            // differ only by Source and ProcessID, which ImagedVolumeInfo adds to its equality
            // key.
            File.WriteAllText(path, $"<MountedImage Source=\"{source}\" ProcessID=\"{processID}\" MountPoint=\"/mnt/image\" FileSystem=\"HFS+\" />");
            return path;
        }

        /// <summary>
        /// An immutable file can't be deleted, as a file that the mounter holds open can't be on Windows.
        /// </summary>
        static void Chattr(string flag, string path)
        {
            // The path is quoted so that a temp path with spaces reaches chattr as one argument.
            // WaitForExit makes sure the flag is set or cleared before the next step touches the
            // file.
            Process.Start("chattr", $"{flag} \"{path}\"").WaitForExit();
        }

        [Fact]
        public void DeletesStaleFilesAndAnnouncesHeldOnesUntilTheyAreGone()
        {
            // Both files can be read, but only this one can be deleted. The test expects the
            // service to remove it and to announce nothing for it.
            var stale = WriteImageFile("mounted-stale.xml", "/images/old.dmg", 1);
            var held = WriteImageFile("mounted-held.xml", "/images/backup.dmg", 4242);
            Chattr("+i", held);
            var arrived = new ConcurrentQueue<IVolumeInfo>();
            var departed = new ConcurrentQueue<IVolumeInfo>();
            // The finally block runs before the service is disposed. It clears the flag even when
            // an assert fails, and a second Delete of a file already gone does not throw.
            using ( var service = new ImagedVolumesService() ) {
                try {
                    service.VolumeArrived += (sender, e) => arrived.Enqueue(e.VolumeInfo);
                    service.VolumeDeparted += (sender, e) => departed.Enqueue(e.VolumeInfo);
                    // The handlers are attached before Start, and the asserts below do not wait.
                    // Start is therefore expected to finish the first scan and raise its events
                    // before it returns.
                    service.Start();

                    Assert.False(File.Exists(stale));
                    // Assert.Single also proves that the stale file produced no arrival.
                    var volume = Assert.IsAssignableFrom<IImagedVolumeInfo>(Assert.Single(arrived));
                    Assert.Equal("/images/backup.dmg", volume.Source);
                    Assert.Equal(4242, volume.ProcessID);
                    Assert.Equal(new IVolumeInfo[] { volume }, service.ImagedVolumes);

                    Chattr("-i", held);
                    File.Delete(held);
                    // The departure arrives later, from the service's own watching, so the test
                    // polls for up to ten seconds.
                    Assert.True(Wait.Until(() => departed.Any()));
                    Assert.Equal(volume, Assert.Single(departed));
                    Assert.Empty(service.ImagedVolumes);
                } finally {
                    Chattr("-i", held);
                    File.Delete(held);
                }
            }
        }

        [Fact]
        public void SkipsAFileThatIsStillBeingWritten()
        {
            Directory.CreateDirectory(_folder);
            var partial = Path.Combine(_folder, "mounted-partial.xml");
            // The element is cut off, so the XML cannot be parsed. The immutable flag also keeps
            // the service from deleting it.
            File.WriteAllText(partial, "<MountedImage Source=\"/images/new.dmg\"");
            Chattr("+i", partial);
            using ( var service = new ImagedVolumesService() ) {
                try {
                    service.Start();
                    // Start must neither throw on the broken file nor turn it into a volume.
                    Assert.Empty(service.ImagedVolumes);
                } finally {
                    Chattr("-i", partial);
                    File.Delete(partial);
                }
            }
        }

        [Fact]
        public async Task WaitsWhileTheMounterHoldsItsMutex()
        {
            var mounterHolds = new ManualResetEventSlim();
            var mounterDone = new ManualResetEventSlim();
            // The mutex is taken and released on this one thread because a Mutex can only be
            // released by the thread that owns it. IsBackground keeps this thread from holding the
            // process open if the test ends early.
            var mounter = new Thread(() => {
                using ( var mutex = new Mutex(false, "Global\\macdrive.dmgmounter.mount") ) {
                    mutex.WaitOne();
                    mounterHolds.Set();
                    mounterDone.Wait();
                    mutex.ReleaseMutex();
                }
            });
            mounter.IsBackground = true;
            mounter.Start();
            // The ten-second cap makes a setup that never gets the mutex fail instead of hanging.
            Assert.True(mounterHolds.Wait(10000));
            using ( var service = new ImagedVolumesService() ) {
                try {
                    var start = Task.Run(() => service.Start());
                    // Start runs on the thread pool, so the test can see it still blocked after
                    // 500 ms.
                    Assert.NotSame(start, await Task.WhenAny(start, Task.Delay(500)));
                    mounterDone.Set();
                    // Once the mutex is released, Start must return within ten seconds.
                    Assert.Same(start, await Task.WhenAny(start, Task.Delay(10000)));
                } finally {
                    // This also runs when an assert fails, so the mounter thread always releases
                    // the mutex and ends.
                    mounterDone.Set();
                }
            }
        }
    }
}
