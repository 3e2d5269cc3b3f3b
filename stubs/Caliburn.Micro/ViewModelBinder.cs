// Stand-in for Caliburn.Micro's WPF half: joins a view to its view model, which then learns of it
// (OnViewAttached at once, OnViewLoaded when the view has loaded).
using System.Windows;

namespace Caliburn.Micro
{
    static class ViewModelBinder
    {
        public static void Bind(object model, UIElement view, object context)
        {
            if ( view is FrameworkElement element ) {
                element.DataContext = model;
            }
            (model as IViewAware)?.AttachView(view, context);
        }
    }
}
