// Stand-in for Caliburn.Micro's WPF half: View.Model shows a view model's view in a ContentControl.
using System.Windows;
using System.Windows.Controls;

namespace Caliburn.Micro
{
    public static class View
    {
        public static readonly DependencyProperty ModelProperty =
            DependencyProperty.RegisterAttached("Model", typeof(object), typeof(View), new PropertyMetadata(OnModelChanged));

        public static object GetModel(DependencyObject d)
        {
            return d.GetValue(ModelProperty);
        }

        public static void SetModel(DependencyObject d, object value)
        {
            d.SetValue(ModelProperty, value);
        }

        static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            UIElement view = null;
            if ( e.NewValue != null ) {
                view = ViewLocator.LocateForModel(e.NewValue);
                // Context is always null here; Caliburn.Micro instead passes the element's
                // View.Context to the locator and the binder.
                ViewModelBinder.Bind(e.NewValue, view, null);
            }
            ((ContentControl) d).Content = view;
        }
    }
}
