/*
 * Lets a PasswordBox's Password take part in data binding through the attached BoundPassword
 * property. Setting BindPassword to true subscribes to the box's PasswordChanged event, so typing
 * flows into BoundPassword. A changed BoundPassword is written back into the box. The private
 * UpdatingPassword flag and a temporary unsubscribe keep these two paths from feeding into each
 * other. BoundPassword changes only have an effect on a box whose BindPassword is true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace JalneTia.ConfigWizard.Util
{
    public static class PasswordBoxAssistant
    {
        /// <summary>
        /// Defaults to an empty string; BindsTwoWayByDefault means a plain binding in XAML also
        /// pushes typed passwords back to the source.
        /// </summary>
        public static readonly DependencyProperty BoundPassword = DependencyProperty.RegisterAttached("BoundPassword"
            , typeof (String), typeof (PasswordBoxAssistant)
            , new FrameworkPropertyMetadata(String.Empty
                                          , FrameworkPropertyMetadataOptions.BindsTwoWayByDefault
                                          , OnBoundPasswordChanged));

        public static readonly DependencyProperty BindPassword = DependencyProperty.RegisterAttached("BindPassword"
            , typeof(Boolean), typeof(PasswordBoxAssistant), new PropertyMetadata(false, OnBindPasswordChanged));

        /// <summary>
        /// Raised only while HandlePasswordChanged copies the box's text out, so that
        /// OnBoundPasswordChanged does not write the same text back.
        /// </summary>
        private static readonly DependencyProperty UpdatingPassword = DependencyProperty.RegisterAttached("UpdatingPassword"
            , typeof(Boolean), typeof(PasswordBoxAssistant), new PropertyMetadata(false));

        public static void SetBindPassword(DependencyObject dp, Boolean value)
        {
            dp.SetValue(BindPassword, value);
        }

        public static Boolean GetBindPassword(DependencyObject dp)
        {
            return (Boolean)dp.GetValue(BindPassword);
        }

        public static String GetBoundPassword(DependencyObject dp)
        {
            return (String)dp.GetValue(BoundPassword);
        }

        public static void SetBoundPassword(DependencyObject dp, String value)
        {
            dp.SetValue(BoundPassword, value);
        }

        private static void OnBoundPasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var box = d as PasswordBox;

            // only handle this event when the property is attached to a PasswordBox
            // and when the BindPassword attached property has been set to true
            if (box == null || !GetBindPassword(d))
            {
                return;
            }

            // avoid recursive updating by unsubscribing
            box.PasswordChanged -= HandlePasswordChanged;

            var newPassword = (String)e.NewValue;

            // When the change came from the box itself, its Password already holds this value, so
            // the write is skipped.
            if (!GetUpdatingPassword(box))
            {
                box.Password = newPassword;
            }

            // now, subscribe again
            box.PasswordChanged += HandlePasswordChanged;
        }

        private static void OnBindPasswordChanged(DependencyObject dp, DependencyPropertyChangedEventArgs e)
        {
            // when the BindPassword attached property is set on a PasswordBox,
            // start listening to its PasswordChanged event

            var box = dp as PasswordBox;

            if (box == null)
            {
                return;
            }

            // The old value detaches the handler and the new value attaches it, so switching
            // BindPassword from true to false stops the copying.
            var wasBound = (Boolean)(e.OldValue);
            var needToBind = (Boolean)(e.NewValue);

            if (wasBound)
            {
                box.PasswordChanged -= HandlePasswordChanged;
            }

            if (needToBind)
            {
                box.PasswordChanged += HandlePasswordChanged;
            }
        }

        /// <summary>
        /// Runs on every edit in a bound box. For example, typing "ab" sets BoundPassword to "a"
        /// and then to "ab", each time with the flag raised so the box is left alone.
        /// </summary>
        private static void HandlePasswordChanged(Object sender, RoutedEventArgs e)
        {
            var box = sender as PasswordBox;

            // set a flag to indicate that we're updating the password
            SetUpdatingPassword(box, true);
            // push the new password into the BoundPassword property
            SetBoundPassword(box, box.Password);
            SetUpdatingPassword(box, false);
        }

        private static Boolean GetUpdatingPassword(DependencyObject dp)
        {
            return (Boolean)dp.GetValue(UpdatingPassword);
        }

        private static void SetUpdatingPassword(DependencyObject dp, Boolean value)
        {
            dp.SetValue(UpdatingPassword, value);
        }
    }
}
