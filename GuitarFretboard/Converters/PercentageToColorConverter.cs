/*
 * Picks one of four configurable colors for a fill percentage in a one-way binding: exactly zero
 * gets Color0, and otherwise the value falls into one of three bands split at 33.33 and 66.66.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace GuitarFretboard.Converters
{
    public class PercentageToColorConverter : IValueConverter
    {
        public Color Color0 { get; set; }
        public Color Color33 { get; set; }
        public Color Color66 { get; set; }
        public Color Color100 { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed double; a boxed int or null fails at this unboxing
            // cast.
            var fillPercentage = (double)value;
            // Worked cases: 0 gives Color0, 0.5 or any negative value gives Color33, 33.33 gives
            // Color66, and 66.66, 100 or anything above gives Color100.
            if (fillPercentage == 0)
            {
                return Color0;
            }
            else if (fillPercentage < 33.33)
            {
                return Color33;
            }
            else if (fillPercentage < 66.66)
            {
                return Color66;
            }
            else
            {
                return Color100;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only source-to-target conversion is provided.
            throw new NotSupportedException();
        }
    }
}
