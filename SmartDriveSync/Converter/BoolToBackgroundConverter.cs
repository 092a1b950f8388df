/*
 * A WPF converter, used directly in XAML as a markup extension, that picks a tab background brush
 * from a boolean value and a string parameter. ProvideValue hands every use the same lazily
 * created instance, and Convert builds a new brush on each call.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;

namespace SmartDriveSync.Converter
{
	[ValueConversion(typeof(bool), typeof(string))]
	public class BoolToBackgroundConverter : MarkupExtension, IValueConverter
	{
		private static BoolToBackgroundConverter converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return converter ?? (converter = new BoolToBackgroundConverter());
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value counts as false. A value that is not a bool throws an
			// InvalidCastException at the cast.
			bool isAvailable = value != null ? (bool)value : false;
			string paramString = parameter as string;

			// The pale tint is used when "Active" meets true or "Inactive" meets false. For
			// example, true with "Inactive", or any other parameter such as null, gives white.
			if((paramString == "Active") && isAvailable || (paramString == "Inactive") && !isAvailable)
			{
				// Show different Background for Active Tab
				return new SolidColorBrush(Color.FromRgb(254, 248, 230));
			}
			else
			{
				return new SolidColorBrush(Color.FromRgb(255, 255, 255));
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("This converter supports only one-way conversion");
		}
	}
}
