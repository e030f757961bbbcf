/*
 * Binding converter that maps an int or enum value to a color through a settable list of key/color
 * pairs, falling back to DefaultColor (white unless set) when nothing matches or the value is
 * neither type.
 */
using System.Globalization;

namespace GuitarFretboard.Converters
{
    public class KeyColorPair
    {
        public int Key { get; set; }

        public Color Color { get; set; }
    }

    public class KeyToColorConverter : IValueConverter
    {
        public Color DefaultColor { get; set; } = Colors.White;

        public List<KeyColorPair> KeyColorPairs { get; private set; } = new List<KeyColorPair>();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int? key = null;
            // An enum is unboxed to int, which needs an int underlying type; other underlying
            // types throw InvalidCastException.
            if (value is int i)
                key = i;
            else if (value is Enum e)
                key = (int)(object)e;

            if (key.HasValue)
            {
                // When keys repeat, the first matching pair in the list wins.
                var findPair = KeyColorPairs.Find(x => x.Key == key);
                return findPair?.Color ?? DefaultColor;
            }

            return DefaultColor;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
