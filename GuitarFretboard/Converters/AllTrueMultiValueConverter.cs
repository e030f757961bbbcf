using System.Globalization;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Represents a converter that checks all values and returns true if all values are true.
    /// </summary>
    internal class AllTrueMultiValueConverter : IMultiValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
            => values.All(x => x is bool && (bool)x);

        /// <summary>
        /// One-way binding only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
