/*
 * Code-behind for a WPF user control that only loads its XAML markup and adds no behaviour of its
 * own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace MainApp.Modules.MountSelector.Views
{
    /// <summary>
    /// Interaction logic for ErrorView.xaml
    /// </summary>
    public partial class ErrorView : UserControl
    {
        public ErrorView()
        {
            InitializeComponent();
        }
    }
}
