/*
 * A XAML converter that negates booleans in both directions and passes any other value through
 * unchanged; used as a markup extension, it hands out one shared instance.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Markup;

namespace JalneTia.ConfigWizard.Util
{
    public class BoolInverterConverter : MarkupExtension, IValueConverter
    {
        private static BoolInverterConverter converter;

        public override Object ProvideValue(IServiceProvider serviceProvider)
        {
            // Creates the shared instance on first use and returns that same object for every
            // later markup reference.
            return converter ?? (converter = new BoolInverterConverter());
        }

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(Boolean) value;
            }

            // Non-bool input, including null, is returned as it came rather than rejected.
            return value;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                return !(Boolean) value;
            }

            return value;
        }
    }
}
