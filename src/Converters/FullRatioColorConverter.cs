/*
 * Maps a fraction to one of two colors for WPF bindings: values of 0.90 or more give Severe, and
 * anything lower gives Normal.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace MainApp.Converters
{
    class FullRatioColorConverter : IValueConverter
    {
        public Color Normal { get; set; }
        public Color Severe { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed double, because an int or null fails the unbox. For
            // example, 0.95 gives Severe and 0.89 gives Normal.
            return ((double) value >= 0.90) ? Severe : Normal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
