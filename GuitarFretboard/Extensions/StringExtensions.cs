/*
 * String helpers for making file names, testing and stripping digits, and padding to a fixed
 * length.
 */
using System.Text;

namespace GuitarFretboard.Extensions
{
    public static class StringExtensions
    {
        public static string EscapeFileName(this string filename)
        {
            // Each character invalid in a file name on the current platform becomes an underscore,
            // one per character, so "a//b" gives "a__b" where slash is invalid.
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }

        public static bool IsDigitsOnly(this string str)
        {
            // An empty string returns true; char.IsDigit also accepts Unicode decimal digits
            // beyond 0 to 9.
            return str.All(c => char.IsDigit(c));
        }

        public static bool AnyDigit(this string str)
        {
            return str.Any(c => char.IsDigit(c));
        }

        public static string ToDigitsOnly(this string str)
        {
            var digitsString = string.Empty;
            foreach (var c in str)
                if (char.IsDigit(c))
                    digitsString += c;
            return digitsString;
        }

        /// <summary>
        /// Pads after the text, or before it when prepend is true; e.g. "7" with length 3, '0' and
        /// prepend gives "007". Strings already long enough come back unchanged, never truncated.
        /// </summary>
        public static string FillLengthWithCharacter(this string str, int length, char c = ' ', bool prepend = false)
        {
            if (str.Length >= length)
                return str;

            var d = length - str.Length;

            var sb = new StringBuilder();
            sb.Append(prepend == true ? string.Empty : str);
            for (int i = 0; i < d; i++)
                sb.Append(c);
            if (prepend == true)
                sb.Append(str);

            return sb.ToString();
        }
    }
}
