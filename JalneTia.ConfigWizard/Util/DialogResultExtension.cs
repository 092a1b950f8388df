/*
 * Lets XAML or a view model close a dialog through binding: an attached bool? property whose
 * change callback copies the new value into the Window's DialogResult.
 */
using System.Windows;

namespace JalneTia.ConfigWizard.Util
{
    public static class DialogResultExtension
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.RegisterAttached(
                "DialogResult",
                typeof(bool?),
                typeof(DialogResultExtension),
                new PropertyMetadata(DialogResultChanged));

        public static void SetDialogResult(Window target, bool? value)
        {
            target.SetValue(DialogResultProperty, value);
        }

        private static void DialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var window = d as Window;
            // Targets that are not Windows are ignored, and the callback fires only when the value
            // actually changes.
            if (window != null)
            {
                window.DialogResult = e.NewValue as bool?;
            }
        }
    }
}
