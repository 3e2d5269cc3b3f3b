using System.Windows;
using MainApp.Library;

namespace MainApp.Views
{
    /// <summary>
    /// The main window. It reports drive label changes from the shell and its own activation.
    /// </summary>
    public partial class MainWindowView : Window
    {
        public MainWindowView()
        {
            InitializeComponent();
            ShellNotifications.Attach(this);
            WindowNotifications.Attach(this);
        }
    }
}
