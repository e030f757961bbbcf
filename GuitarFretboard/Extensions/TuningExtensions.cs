/*
 * Builds a Tuning from a serialized note string plus its names, instrument and pro flag.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions
{
    internal static class TuningExtensions
    {
        public static Tuning ToTuning(this string str, string name, string systemName, Instrument instrument = Instrument.Guitar, bool isPro = false)
        {
            var list = NoteWithEnharmonicAndOctaveExtensions.DeserializeNotesWithEnharmonicsAndOctave(str);
            // The parsed notes are reversed before storing, so StringNotes holds them in the
            // opposite order from the source string.
            list.Reverse();

            return new Tuning()
            {
                Name = name,
                SystemName = systemName,
                StringNotes = list,
                IsPro = isPro,
                Instrument = instrument
            };
        }
    }
}
