/*
 * Turns a multi-binding of a tuning, a show-octave flag and a note-name list into an HTML string
 * with one entry per string. Each call looks up the text and octave colors from application
 * resources by their keys and converts them to hex. So the keys must be set and must name Color
 * resources. Entries follow StringNotes in reverse order and are joined by spaces. Each entry is
 * the mapped note name in a colored span, optionally followed by its octave in a small,
 * differently colored span. When the bound values do not have the expected shape, the result is
 * null.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace GuitarFretboard.Converters
{
    class TuningToFormattedHtmlStringConverter: BindableObject, IMultiValueConverter
    {
        private string _textColor;
        private string _octaveTextColor;

        public string TextColorResourceKey { get; set; }
        public string OctaveTextColorResourceKey { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (TryParseParameters(values, out var tuning, out var showOctaveNumber, out var mappedNotesNames))
            {
                // The cast requires the resource to be a Color.
                _textColor = ((Color)App.Current.Resources[TextColorResourceKey]).ToRGBHex();
                if (showOctaveNumber)
                {
                    _octaveTextColor = ((Color)App.Current.Resources[OctaveTextColorResourceKey]).ToRGBHex();
                    // Example: a note E in octave 2 becomes an E span in the text color followed
                    // by a span in the octave color holding <small>2</small>.
                    return string.Join(" ", tuning.StringNotes.Reverse<NoteInfo>().Select(x => $@"<span style=""color:{_textColor};"">{x.Note.MapToString(mappedNotesNames)}</span><span style=""color:{_octaveTextColor};""><small>{x.Octave}</small></span>").ToList());
                }

                return string.Join(" ", tuning.StringNotes.Reverse<NoteInfo>().Select(x => $@"<span style=""color:{_textColor};"">{x.Note.MapToString(mappedNotesNames)}</span>").ToList());
            }
            return null;
        }

        private static bool TryParseParameters(object[] values, out Tuning tuning, out bool showOctaveNumber, out List<string> mappedNotesNames)
        {
            tuning = null;
            showOctaveNumber = false;
            mappedNotesNames = null;
            // Order matters: index 0 is the tuning, 1 the flag and 2 the name list. Values beyond
            // the third are ignored.
            if (values is not null && values.Length >= 3 && values[0] is Tuning testTuning && testTuning.StringNotes is not null && 
                values[1] is bool testShowOctaveNumber && values[2] is List<string> testMappedNotesNames)
            {
                (tuning, showOctaveNumber, mappedNotesNames) = (testTuning, testShowOctaveNumber, testMappedNotesNames);
                return true;
            }
            else
            {
                return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
