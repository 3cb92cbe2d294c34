/*
 * Two WPF binding converters between bool and Visibility, one direct and one inverted; false never
 * maps to Hidden, only to Collapsed, so the hidden element takes no layout space.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TypograFix
{
	[ValueConversion(typeof(bool), typeof(Visibility))]
	public sealed class BoolToVisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// value must be a boxed bool; null or another type makes the cast throw.
			return (bool) value ? Visibility.Visible : Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (Visibility) value == Visibility.Visible;
		}
	}

	[ValueConversion(typeof(bool), typeof(Visibility))]
	public sealed class BoolToInvisibilityConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return (bool) value ? Visibility.Collapsed : Visibility.Visible;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Hidden and Collapsed both count as not visible, so each gives true here.
			return !((Visibility) value == Visibility.Visible);
		}
	}
}
