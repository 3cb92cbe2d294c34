/*
 * One-way converter that shows an enum value as the text of its DescriptionAttribute, falling back
 * to the value's own name.
 */
namespace BraroRen.TypograFix.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;

    using System.ComponentModel;
    using System.Reflection;

    [ValueConversion(typeof(object), typeof(string))]
    public class EnumToFriendlyNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value,
                              Type targetType,
                              object parameter,
                              CultureInfo culture)
        {
            if (value != null)
            {
                // Finds the public field whose name matches ToString(). For a combined flags value
                // such as "A, B" no field matches, so the result is an empty string.
                FieldInfo fi = value.GetType().GetField(value.ToString());
                if (fi != null)
                {
                    var attributes = (DescriptionAttribute[]) fi.GetCustomAttributes(
                        typeof(DescriptionAttribute),
                        false);
                    // An attribute with empty text counts as absent, so an enum member marked
                    // Description("") shows its plain name.
                    return (attributes.Length > 0 && !string.IsNullOrEmpty(attributes[0].Description))
                               ? attributes[0].
                                     Description
                               : value.ToString();
                }
            }

            // Reached for null and for values that do not map to a field.
            return string.Empty;
        }

        public object ConvertBack(object value,
                                  Type targetType,
                                  object parameter,
                                  CultureInfo culture)
        {
            // Binding back to the enum is not supported, so a two-way binding that writes back
            // through this converter throws.
            throw new Exception("Cant convert back");
        }

        #endregion
    }
}
