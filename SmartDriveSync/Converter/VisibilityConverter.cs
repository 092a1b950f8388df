/*
 * Turns a boolean into the text "Visible" or "Collapsed". The string parameter decides whether
 * true shows the element ("Active") or hides it ("Inactive"). ProvideValue hands out one shared
 * instance.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;

namespace SmartDriveSync.Converter
{
	[ValueConversion(typeof(bool), typeof(string))]
	public class VisibilityConverter : MarkupExtension, IValueConverter
	{
		private static VisibilityConverter converter;

		public override object ProvideValue(IServiceProvider serviceProvider)
		{
			return converter ?? (converter = new VisibilityConverter());
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A null value counts as false, so with "Inactive" it shows the element.
			bool isAvailable = value != null ? (bool)value : false;
			string paramString = parameter as string;

			switch(paramString)
			{
				case "Active":
					if(!isAvailable)
					{
						return "Collapsed";
					}
					else
					{
						return "Visible";
					}
				case "Inactive":
					if(!isAvailable)
					{
						return "Visible";
					}
					else
					{
						return "Collapsed";
					}
				// Any other parameter, including null, returns Binding.DoNothing, so the binding
				// leaves the target's current value unchanged.
				default:
					return Binding.DoNothing;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter,
			System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException("This converter supports only one-way conversion");
		}
	}
}
