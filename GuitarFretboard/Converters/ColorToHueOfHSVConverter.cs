using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Represents a converter that returns the hue of the color.
    /// </summary>
    internal class ColorToHueOfHSVConverter : IValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns the colour's hue. Anything that is not a Color gives hue 0.
            if (value is Color c)
                return c.GetHue();
            return 0;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
