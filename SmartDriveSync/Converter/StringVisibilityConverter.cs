/*
 * A markup-extension converter that turns any value into the text "Visible" or "Collapsed".
 * ProvideValue reuses one lazily created instance for every use.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace SmartDriveSync.Converter
{
	[ValueConversion(typeof(bool), typeof(string))]
	public class StringVisibilityConverter : MarkupExtension, IValueConverter
	{
		private static StringVisibilityConverter converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return converter ?? (converter = new StringVisibilityConverter());
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// Null, or a value whose ToString gives an empty string, collapses. For example, 0 or
			// false still gives "Visible" because their text is not empty.
			if(value != null && !string.IsNullOrEmpty(value.ToString()))
			{
				return "Visible";
			}
			else
			{
				return "Collapsed";
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("This converter supports only one-way conversion");
		}
	}
}
