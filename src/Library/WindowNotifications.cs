/*
 * Publishes a WindowEnteredForeground message on the current thread each time the attached window
 * is activated.
 */
using MainApp.Messages;
using System.Windows;
using System.Windows.Interop;

using static MainApp.Library.Native.NativeMethods;

using Caliburn.Micro;

namespace MainApp.Library
{
    class WindowNotifications
    {
        public static void Attach(Window window)
        {
            // The instance is not kept; the subscribed lambda captures the window and keeps
            // working for as long as the window exists.
            new WindowNotifications(window);
        }
        private WindowNotifications(Window window)
        {
            window.Activated += (sender, e) => {
                IoC.Get<IEventAggregator>().PublishOnCurrentThreadAsync(new WindowEnteredForeground(window));
            };
        }
    }
}
