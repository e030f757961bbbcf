using System.Globalization;
using GuitarFretboard.Extensions;

namespace GuitarFretboard.Converters
{
    /// <summary>
    /// Shows an enum value by its [Description] text, or by its name when it has none.
    /// </summary>
    internal class EnumToDescriptionStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => value is Enum e ? e.GetDescription() : null;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
