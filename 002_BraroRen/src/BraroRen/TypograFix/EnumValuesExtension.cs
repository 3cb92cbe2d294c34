/*
 * XAML markup extension that supplies every value of an enum type, for example as the items of a
 * list.
 */
namespace BraroRen.TypograFix
{
    using System;
    using System.Windows.Markup;

    [MarkupExtensionReturnType(typeof(object[]))]
    public class EnumValuesExtension : MarkupExtension
    {
        public EnumValuesExtension()
        {
        }

        public EnumValuesExtension(Type enumType)
        {
            EnumType = enumType;
        }

        /// <summary>
        /// Ties the property to the constructor parameter so XAML can write it as a positional
        /// argument.
        /// </summary>
        [ConstructorArgument("enumType")]
        public Type EnumType { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            if (EnumType == null)
            {
                throw new ArgumentException("The enum type is not set");
            }

            // A type that is not an enum makes Enum.GetValues throw ArgumentException.
            return Enum.GetValues(EnumType);
        }
    }
}
