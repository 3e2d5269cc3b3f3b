/*
 * Decides whether the first-run introduction should appear and shows it as a three-page dialog.
 */
using Caliburn.Micro;
using IntroWindow.ViewModels;
using System;
using System.Windows.Media.Imaging;

namespace MainApp.Library
{
    static class IntroWindowHelper
    {
        static public bool ShouldShowAutomatically {
            get {
                // Opens the key read-only under LocalMachine. The result is null when the key is
                // missing.
                using ( var sk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\IXDEFEN\MacDrive\11\General") ) {
                    // Only an integer value of 0 suppresses the intro. A missing key, a missing
                    // value, a non-integer value or a nonzero value all fall through to the
                    // setting.
                    if ( sk != null && sk.GetValue("ShowIntroOnFirstRun") is int showIntroOnFirstRun && showIntroOnFirstRun == 0 ) {
                        return false;
                    }
                }

                return Properties.Settings.Default.IsFirstRun;
            }
        }

        static public void Show(IWindowManager windowManager)
        {
            // Pages appear in array order, and each image loads from a pack URI into the
            // application's resources.
            var pages = new IntroPageViewModel[]
            {
                new IntroPageViewModel(
                    "Welcome to MacDrive 11",
                    new BitmapImage(new Uri(@"pack://application:,,,/MacDrive;component/Resources/various-drives.jpg")),
                    "MacDrive gives Windows the power to access APFS and HFS+ disks of nearly any type. It works with any disk supported by your computer, "
                    + "including SSDs, thumb drives, internal disks and external enclosures."
                ),
                new IntroPageViewModel(
                    "It just works",
                    new BitmapImage(new Uri(@"pack://application:,,,/MacDrive;component/Resources/explorer-sample.png")),
                    "MacDrive works invisibly—Mac disks work like normal Windows disks. "
                    + "Just connect your drive and access files on Mac disks directly from your favorite Windows apps.\n\nWith MacDrive Pro, you can even use Mac SoftRAID "
                    + "and AppleRAID disks."
                ),
                new IntroPageViewModel(
                    "Format, repair and more",
                    new BitmapImage(new Uri(@"pack://application:,,,/MacDrive;component/Resources/macdrive-sample.png")),
                    "For even more features, use the MacDrive app to create Mac volumes, repair HFS+ volumes, mount APFS snapshots, and more."
                ),
            };

            var viewModel = new IntroWindowViewModel("Welcome to MacDrive 11", pages);

            // The returned task is not awaited, so Show returns without waiting for the dialog's
            // result.
            windowManager.ShowDialogAsync(viewModel);
        }
    }
}
