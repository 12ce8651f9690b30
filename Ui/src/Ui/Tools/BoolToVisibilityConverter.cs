/*
 * Turns a bound value into a WPF Visibility, where true gives Visible and false gives Collapsed.
 * Any other input shows the element.
 */
namespace Ui.Tools {
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;

    public class BoolToVisibilityConverter : IValueConverter {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
            // The value is parsed from its string form, so both a bool and the strings "True" or
            // "false" work. Null or unparsable input falls through to Visible.
            if (value != null && bool.TryParse(value.ToString(), out var val)) {
                return val ? Visibility.Visible : Visibility.Collapsed;
            }

            return Visibility.Visible;
        }

        /// <summary>
        /// The value is passed back unchanged and is not turned back into a bool.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
            return value;
        }
    }
}
