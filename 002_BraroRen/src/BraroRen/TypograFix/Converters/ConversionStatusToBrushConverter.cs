namespace BraroRen.TypograFix.Converters
{
    using System;
    using System.Globalization;

    using System.Windows.Data;
    using System.Windows.Media;

    [ValueConversion(typeof(ConversionStatus), typeof(Brush))]
    internal sealed class ConversionStatusToBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Success is shown green, Malformed yellow and Failure red; any other status is gray. The value must be a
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
                case ConversionStatus.Success:
                    return Brushes.Green;

                case ConversionStatus.Malformed:
                    return Brushes.Yellow;

                case ConversionStatus.Failure:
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
            // A brush cannot be mapped back to a status, so this always yields Success whatever
            // the input.
            return ConversionStatus.Success;
        }

        #endregion
    }
}
