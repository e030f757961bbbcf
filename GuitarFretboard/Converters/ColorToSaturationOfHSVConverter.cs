using GuitarFretboard.Extensions;
using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Represents a converter that returns the saturation of the color.
    /// </summary>
    internal class ColorToSaturationOfHSVConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the HSV saturation from the GetSaturationOfHSV extension. A non-colour value
            // gives full saturation.
            if (value is Color c)
                return c.GetSaturationOfHSV();
            return 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
