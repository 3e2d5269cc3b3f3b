// Stand-in for Caliburn.Micro's WPF half: finds a view model's view by name in the view model's
// assembly (…ViewModels.XViewModel gives …Views.XView), and loads its XAML.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Caliburn.Micro
{
    static class ViewLocator
    {
        public static UIElement LocateForModel(object model)
        {
            var modelType = model.GetType();
            var viewType = modelType.Assembly.GetType(modelType.FullName.Replace("ViewModel", "View"));
            if ( viewType == null ) {
                return new TextBlock { Text = $"Cannot find the view for {modelType}." };
            }
            var view = (UIElement) Activator.CreateInstance(viewType);
            (view as IComponentConnector)?.InitializeComponent();
            return view;
        }
    }
}
