// Stand-in for Caliburn.Micro's WPF half: Message.Attach names a method of the button's DataContext,
// which a click calls, awaiting the task that it returns.
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Caliburn.Micro
{
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach", typeof(string), typeof(Message), new PropertyMetadata(OnAttachChanged));

        public static string GetAttach(DependencyObject d)
        {
            return (string) d.GetValue(AttachProperty);
        }

        public static void SetAttach(DependencyObject d, string value)
        {
            d.SetValue(AttachProperty, value);
        }

        static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ( e.OldValue == null ) {
                ((ButtonBase) d).Click += Button_Click;
            }
        }

        static async void Button_Click(object sender, RoutedEventArgs e)
        {
            var button = (ButtonBase) sender;
            var target = button.DataContext;
            // Takes the value as a bare method name, with no parameters and no Can guard;
            // Caliburn.Micro parses both.
            if ( target?.GetType().GetMethod(GetAttach(button)).Invoke(target, null) is Task task ) {
                await task;
            }
        }
    }
}
