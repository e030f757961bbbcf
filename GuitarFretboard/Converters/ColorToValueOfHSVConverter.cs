using GuitarFretboard.Extensions;
using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Represents a converter that returns the value (brightness) of the color.
    /// </summary>
    internal class ColorToValueOfHSVConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the HSV value from the GetValueOfHSV extension. A non-colour value gives
            // full brightness.
            if (value is Color c)
                return c.GetValueOfHSV();
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
