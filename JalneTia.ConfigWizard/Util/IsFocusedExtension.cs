using System.Windows;
using System.Windows.Controls;

namespace JalneTia.ConfigWizard.Util
{
    public static class IsFocusedExtension
    {
        /// <summary>
        /// This attached property can be set from any derived UI element to focus it programmatically
        /// It can be combined with ie. the MVVMLight attached property EventCommand for event to command binding 
        /// </summary>
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached("IsFocused",
                                                typeof(bool),
                                                typeof(IsFocusedExtension),
                                                new UIPropertyMetadata(false, OnIsFocusedPropertyChanged));

        /// <summary>
        /// accessor that gets the value
        /// </summary>
        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        /// <summary>
        /// accessor that sets the value
        /// </summary>
        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// focuses the element when the attached value becomes true
        /// </summary>
        private static void OnIsFocusedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws InvalidCastException if attached to something that is not a UIElement.
            var elem = (UIElement)d;

            // Only a change to true focuses. A value that stays true never refocuses, so it must
            // go back to false before focusing again.
            if ((bool)e.NewValue)
            {
                // Focus returns false if the element cannot take focus, for example when hidden or
                // not focusable; that result is ignored.
                elem.Focus();
            }
        }
    }
}
