/*
 * Binding converter that returns null in both directions whatever it receives, so a binding
 * through it gets no value.
 */
using System;
using System.Windows.Data;

namespace Lifelong.Silverlight.ValueConverters
{
    public class PersonImageValueConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }

    }
}
