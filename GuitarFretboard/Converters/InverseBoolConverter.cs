using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Negates a bool both ways, so a two-way binding (e.g. IsChecked) writes the negation back.
    /// </summary>
    internal class InverseBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => !(value is bool b && b);
    }
}
