/*
 * A binding converter that shows an element fully opaque for true and dims it to 0.4 opacity for
 * false.
 */
using System;
using System.Windows.Data;

namespace Syrevel
{
    public class BoolOpacityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxes directly, so a null or non-bool value throws.
            bool b = (bool)value;
            return b ? 1.0 : 0.4;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double d = (double)value;
            // Only exactly 1.0 maps back to true; 0.4 or any other opacity gives false.
            return d == 1.0 ? true : false;
        }
    }
}
