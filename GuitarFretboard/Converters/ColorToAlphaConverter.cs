/*
 * Binding converter that pulls the alpha channel out of a Color; any non-Color input yields the
 * int 1, and converting back throws NotSupportedException.
 */
using System.Globalization;

namespace GuitarFretboard.Converters
{
    internal class ColorToAlphaConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Color c)
            {
                return c.Alpha;
            }
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
