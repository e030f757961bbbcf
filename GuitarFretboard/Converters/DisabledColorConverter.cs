using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Text colour for an item's IsDisabled flag: the theme's SecondaryTextColor when disabled,
    /// MainTextColor otherwise.
    /// </summary>
    internal class DisabledColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value is true ? "SecondaryTextColor" : "MainTextColor";
            return Application.Current.Resources.TryGetValue(key, out var color) ? color : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
