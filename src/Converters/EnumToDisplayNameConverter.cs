/*
 * Shows an enum value as the Name of the DisplayAttribute on its field, for one-way WPF bindings;
 * Convert hands non-null values to the static GetDisplayValue, which reads the attribute from the
 * matching enum field.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Windows.Data;

namespace MediaConverterPCApp.Converters
{
    public class EnumToDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return GetDisplayValue(value);
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public static string GetDisplayValue(object value)
        {
            DisplayAttribute[] descriptionAttributes = null;
            // The field is found by the value's name, so a combined-flags or undefined value such
            // as 5 gives no field.
            var fieldInfo = value.GetType().GetField(value.ToString());

            if (fieldInfo != null)
            {
                descriptionAttributes = (DisplayAttribute[])fieldInfo.GetCustomAttributes(typeof(DisplayAttribute), false);
            }

            // No field was found, so such values show as empty text rather than as their number.
            if (descriptionAttributes == null)
            {
                return string.Empty;
            }
            else if (descriptionAttributes.Length == 0)
            {
                return value.ToString();
            }
            else
            {
                return descriptionAttributes[0].Name;
            }
        }
    }
}
