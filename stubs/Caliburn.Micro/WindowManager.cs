// Stand-in for Caliburn.Micro's WPF half: shows a view model's view in a window, or as the window
// when the view is one. A dialog's task completes when the dialog has closed, with its DialogResult.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Caliburn.Micro
{
    public class WindowManager : IWindowManager
    {
        public Task<bool?> ShowDialogAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            var window = CreateWindow(rootModel, context);
            window.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != window);
            return Task.FromResult(window.ShowDialog());
        }

        public Task ShowWindowAsync(object rootModel, object context = null, IDictionary<string, object> settings = null)
        {
            CreateWindow(rootModel, context).Show();
            return Task.CompletedTask;
        }

        static Window CreateWindow(object rootModel, object context)
        {
            var view = ViewLocator.LocateForModel(rootModel);
            var window = view as Window ?? new Window {
                Content = view,
                Title = (rootModel as IHaveDisplayName)?.DisplayName,
                SizeToContent = SizeToContent.WidthAndHeight,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
            };
            ViewModelBinder.Bind(rootModel, window, context);
            return window;
        }
    }
}
