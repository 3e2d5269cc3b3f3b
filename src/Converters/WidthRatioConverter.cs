/*
 * Turns a used-space fraction and a container width into a bar width for WPF multi-bindings. The
 * conversion is one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MainApp.Converters
{
    class WidthRatioConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is the fraction and values[1] is the width, and both must be boxed
            // doubles. For example, 0.25 and 400 give 100.
            var spaceUsedRatio = (double) values[0];
            var containerWidth = (double) values[1];

            if ( spaceUsedRatio == 0 || containerWidth == 0 )
                return 0.0;

            return spaceUsedRatio * containerWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
