/*
 * Two-way converter between a bool and Visibility.
 */
namespace BraroRen.TypograFix.Converters
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class BoolToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            // False gives Collapsed rather than Hidden, so the element also gives up its layout
            // space. A null value throws on unboxing.
            return ((bool) value) ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // Only Visible maps back to true; both Hidden and Collapsed give false.
            return ((Visibility) value) == Visibility.Visible;
        }

        #endregion
    }
}
