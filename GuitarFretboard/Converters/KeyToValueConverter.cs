/*
 * Generic binding converter that finds the bound value in a list of key/value pairs by Equals and
 * returns that pair's value as Result, or DefaultValue when the value is null or unmatched.
 */
using System.Globalization;

namespace GuitarFretboard.Converters
{
    public class KeyValuePair
    {
        public object? Key { get; set; }

        public object? Value { get; set; }
    }

    public class KeyToValueConverter<Result> : IValueConverter
    {
        public List<KeyValuePair> KeyValuePairs { get; private set; } = new List<KeyValuePair>();

        public Result DefaultValue { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // Each pair's Key must be non-null because Equals is called on it; the first
                // matching pair wins.
                var findPair = KeyValuePairs.Find(x => x.Key!.Equals(value));
                if (findPair != null)
                {
                    // For double and int results the stored Value must be a string, parsed with
                    // the invariant culture, so "1.5" becomes 1.5 on any device locale; any other
                    // Result type is cast directly.
                    if (typeof(Result) == typeof(double))
                        return double.Parse((string)findPair.Value!, CultureInfo.InvariantCulture);
                    else if (typeof(Result) == typeof(int))
                        return int.Parse((string)findPair.Value!, CultureInfo.InvariantCulture);
                    return (Result)findPair.Value!;
                }
            }
            return DefaultValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => throw new NotSupportedException();
    }
}
