namespace BraroRen.TypograFix.Converters
{
    using System;
    using System.Globalization;
    using Common;

    using System.Windows.Data;
    using System.Windows.Media;

    [ValueConversion(typeof(ConversionStatus), typeof(Brush))]
    internal sealed class ConversionStatusToBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Any status other than OK, Warning or Error is shown gray. The value must be a
        /// ConversionStatus, and null throws on unboxing.
        /// </summary>
        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            var s = (ConversionStatus) value;

            switch (s)
            {
                case ConversionStatus.OK:
                    return Brushes.Green;

                case ConversionStatus.Warning:
                    return Brushes.Yellow;

                case ConversionStatus.Error:
                    return Brushes.Red;

                default:
                    return Brushes.Gray;
            }
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // A brush cannot be mapped back to a status, so this always yields OK whatever the
            // input.
            return ConversionStatus.OK;
        }

        #endregion
    }
}
