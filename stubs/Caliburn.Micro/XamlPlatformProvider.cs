// Stand-in for Caliburn.Micro's WPF half: runs work on the UI thread through its Dispatcher, waits for
// views to load, and closes a view model's window.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace Caliburn.Micro
{
    public class XamlPlatformProvider : IPlatformProvider
    {
        readonly Dispatcher _dispatcher = Dispatcher.CurrentDispatcher;

        /// <summary>
        /// Always false, unlike Caliburn.Micro, which reports whether the code runs inside a XAML
        /// designer.
        /// </summary>
        public bool InDesignMode => false;

        public bool PropertyChangeNotificationsOnUIThread => true;

        public void BeginOnUIThread(Action action)
        {
            _dispatcher.BeginInvoke(action);
        }

        public Task OnUIThreadAsync(Func<Task> action)
        {
            return _dispatcher.CheckAccess() ? action() : _dispatcher.InvokeAsync(action).Task.Unwrap();
        }

        public void OnUIThread(Action action)
        {
            if ( _dispatcher.CheckAccess() ) {
                action();
            } else {
                _dispatcher.Invoke(action);
            }
        }

        public object GetFirstNonGeneratedView(object view)
        {
            // Returns the view as given; Caliburn.Micro instead unwraps a generated view to its
            // content.
            return view;
        }

        public void ExecuteOnFirstLoad(object view, Action<object> handler)
        {
            var element = (FrameworkElement) view;
            if ( element.IsLoaded ) {
                handler(element);
                return;
            }
            RoutedEventHandler loaded = null;
            loaded = (sender, e) => {
                element.Loaded -= loaded;
                handler(element);
            };
            element.Loaded += loaded;
        }

        public void ExecuteOnLayoutUpdated(object view, Action<object> handler)
        {
            var element = (FrameworkElement) view;
            EventHandler updated = null;
            updated = (sender, e) => {
                element.LayoutUpdated -= updated;
                handler(element);
            };
            element.LayoutUpdated += updated;
        }

        public Func<CancellationToken, Task> GetViewCloseAction(object viewModel, ICollection<object> views, bool? dialogResult)
        {
            return cancellationToken => {
                var window = views.OfType<DependencyObject>().Select(Window.GetWindow).FirstOrDefault(w => w != null);
                if ( window != null && dialogResult.HasValue ) {
                    window.DialogResult = dialogResult;
                } else {
                    window?.Close();
                }
                return Task.CompletedTask;
            };
        }
    }
}
