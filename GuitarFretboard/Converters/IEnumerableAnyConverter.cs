/*
 * Binding converter that reports whether a sequence has at least one item, with a bool parameter
 * of true flipping the result to mean "is empty".
 */
using System.Collections;
using System.Globalization;

namespace GuitarFretboard.Converters
{
    internal class IEnumerableAnyConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A parameter that is not a bool counts as false, so the default is the non-empty
            // test.
            var shouldBeEmpty = parameter is bool b ? b : false;
            if (value is IEnumerable enumerable)
            {
                var any = enumerable.Cast<object>().Any();
                return shouldBeEmpty ? !any : any;
            }
            else
            {
                // A null or non-sequence value counts as empty, so this gives false by default and
                // true when the parameter asks for emptiness.
                return shouldBeEmpty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
