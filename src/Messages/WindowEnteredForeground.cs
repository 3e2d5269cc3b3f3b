using System.Windows;

namespace MainApp.Messages
{
    /// <summary>
    /// The window has been activated.
    /// </summary>
    class WindowEnteredForeground
    {
        public WindowEnteredForeground(Window window)
        {
            this.Window = window;
        }

        public Window Window { get; }
    }
}
