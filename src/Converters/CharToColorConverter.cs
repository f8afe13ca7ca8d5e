/*
 * Chooses a brush for a single password character by testing, in a fixed order, which of six
 * character sets holds the bound value's text, so each character can be colored by its class in a
 * WPF binding. The brushes and sets are public static fields shared by every converter instance,
 * and anything that no set matches gets brushOther.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace PasswordManager.Converters
{
    public class CharToColorConverter : IValueConverter
    {
        public static SolidColorBrush brushDigits = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6Fff1500"));
        public static SolidColorBrush brushSpecialChars = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6Fd500ff"));
        public static SolidColorBrush brushUppercase = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6F00aaff"));
        public static SolidColorBrush brushLowercase = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6Fff6100"));
        public static SolidColorBrush brushBrackets = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6Fffc900"));
        public static SolidColorBrush brushAbiguousSymbols = new SolidColorBrush((Color)System.Windows.Media.ColorConverter.ConvertFromString("#6F0cff00"));
        public static SolidColorBrush brushOther = new SolidColorBrush(Colors.DarkGray);

        public static string strUppercase = "ABCDEFGHJKLMNPQRSTUVWXYZ";
        public static string strLowercase = "abcdefghijkmnpqrstuvwxyz";
        public static string strDigits = "123456789";
        public static string strBrackets = "(){}[]<>";
        public static string strSpecialChars = "!@#$%^&*_+-=,./?;:`\"~'\\";
        public static string strAbiguousSymbols = "0oOIl";
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value throws here. A longer value matches only when it is a contiguous run of
            // one set, so "AB" gives brushUppercase but "BA" falls through to brushOther.
            var val = value.ToString();
            if (strUppercase.Contains(val))
                return brushUppercase;
            if (strLowercase.Contains(val))
                return brushLowercase;
            if (strDigits.Contains(val))
                return brushDigits;
            if (strBrackets.Contains(val))
                return brushBrackets;
            if (strSpecialChars.Contains(val))
                return brushSpecialChars;
            if (strAbiguousSymbols.Contains(val))
                return brushAbiguousSymbols;
            return brushOther;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }
}
