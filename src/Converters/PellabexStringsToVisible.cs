using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PasswordManager.Converters
{
    /// <summary>
    /// Inverse of PellabexStringsToInvisible: Visible only when the value's text equals the
    /// parameter.
    /// </summary>
    public class PellabexStringsToVisible : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here; a null parameter never matches.
            if (parameter?.ToString() == value.ToString()) return Visibility.Visible;
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
