using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// False for null or an empty string; true for anything else.
    /// </summary>
    internal class ObjectToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is string s ? s.Length > 0 : value != null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
