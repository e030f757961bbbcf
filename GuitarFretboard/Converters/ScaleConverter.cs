using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Multiplies a number by Scale, e.g. a count of options times a row height: 3 with Scale 50
    /// gives 150.
    /// </summary>
    internal class ScaleConverter : IValueConverter
    {
        public double Scale { get; set; } = 1;

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => System.Convert.ToDouble(value) * Scale;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
