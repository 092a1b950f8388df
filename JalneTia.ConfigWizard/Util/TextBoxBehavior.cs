/*
 * An attached behaviour that selects the whole content of a TextBox or PasswordBox when it gains
 * focus. Turning SelectAllTextOnFocus on hooks GotFocus and PreviewMouseDown; turning it off
 * unhooks them. The first click into an unfocused box is swallowed and replaced by a plain Focus
 * call, which runs the focus-time selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalneTia.ConfigWizard.Util
{
    public class TextBoxBehavior
    {
        public static readonly DependencyProperty SelectAllTextOnFocusProperty =
            DependencyProperty.RegisterAttached("SelectAllTextOnFocus", typeof(bool),
                    typeof(TextBoxBehavior), new UIPropertyMetadata(false, OnSelectAllTextOnFocusChanged));

        public static void SetSelectAllTextOnFocus(DependencyObject dp, bool value)
        {
            dp.SetValue(SelectAllTextOnFocusProperty, value);
        }

        public static bool GetSelectAllTextOnFocus(DependencyObject dp)
        {
            return (bool)dp.GetValue(SelectAllTextOnFocusProperty);
        }

        private static void OnSelectAllTextOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Any other element type is ignored silently, leaving the property set but without
            // effect.
            if (!(d is TextBox) && !(d is PasswordBox))
            {
                return;
            }

            var ui = d as UIElement;

            if ((bool)e.NewValue)
            {
                ui.GotFocus += SelectAll;
                ui.PreviewMouseDown += IgnoreMouseButton;
            }
            else
            {
                ui.GotFocus -= SelectAll;
                ui.PreviewMouseDown -= IgnoreMouseButton;
            }
        }

        private static void SelectAll(object sender, RoutedEventArgs e)
        {
            // Checks the routed event's original source, which can differ from sender; elements of
            // other types are left alone.
            var textBox = e.OriginalSource as TextBox;
            if (textBox != null)
            {
                textBox.SelectAll();
                return;
            }

            var passwordBox = e.OriginalSource as PasswordBox;
            if (passwordBox != null)
            {
                passwordBox.SelectAll();
            }
        }

        private static void IgnoreMouseButton(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is TextBox) && !(sender is PasswordBox))
            {
                return;
            }

            var ui = sender as UIElement;
            // Once the box holds keyboard focus, clicks pass through normally, so the user can
            // place the caret or drag a selection.
            if (ui.IsKeyboardFocusWithin) return;
            // Marking the first click handled keeps the box from processing it; Focus then raises
            // GotFocus, which runs SelectAll.
            e.Handled = true;
            ui.Focus();
        }
    }
}
