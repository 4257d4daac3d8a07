/*
 * Inverts a bound bool for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace MediaConverterPCApp.Converters
{
	public class NegateBoolConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null source reads as false, not as the negation of false.
			if (value == null)
			{
				return false;
			}

			return !(bool)value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
	}
}
