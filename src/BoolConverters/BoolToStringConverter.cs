/*
 * Maps a bool to a check mark or cross glyph for WPF binding, and maps the glyph back to a bool.
 */
using System;

namespace BoolConverters
{
    internal class BoolToStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(bool)value)
            {
                return "✘";
            }
            return "✔";
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the exact check mark yields true; the cross or any other text yields false.
            return value.ToString() == "✔";
        }
    }
}
