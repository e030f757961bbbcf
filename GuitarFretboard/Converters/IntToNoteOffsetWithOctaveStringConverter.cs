/*
 * Slider label converter that turns an integer slider position into a note name with an octave
 * number, measured as a distance from a reference note fixed at construction. The constructor
 * builds two name tables indexed by note offset, one with each note's own spelling and one with an
 * alternative enharmonic spelling, and Convert picks one table per call.
 */
using GuitarFretboard.Controls.SliderPicker;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;

namespace GuitarFretboard.Converters
{
    internal class IntToNoteOffsetWithOctaveStringConverter : ISliderLabelConverter
    {
        NoteOffsetWithOctave _referenceNote;
        int _referenceValue;
        List<string> _noteOffsetToStringMap;
        List<string> _noteOffsetToAltStringMap;

        public IntToNoteOffsetWithOctaveStringConverter(NotesType notesType, NoteOffsetWithOctave referenceNote, int referenceValue)
        {
            // Index i holds the name for the i-th entry of MusicConstants.Notes, so the lookups by
            // (int)Note in Convert depend on that ordering.
            _noteOffsetToStringMap =
                GuitarFretboard.Constants.MusicConstants.Notes
                .Select(x => notesType.GetNameForNote(x.ToNoteWithEnharmonic())).ToList();

            _noteOffsetToAltStringMap =
                GuitarFretboard.Constants.MusicConstants.Notes
                .Select(x =>
                {
                    var note = x.ToNoteWithEnharmonic();
                    var all = note.ListEnharmonicEquivalentsIncludingSourceNote();
                    // The alternate name is the first equivalent that differs from the note itself
                    // in note or enharmonic; a note with no other equivalents keeps its own name.
                    return notesType.GetNameForNote(all.Count() == 1 ? all.First() : all.First(n => n.Note != note.Note || n.Enharmonic != note.Enharmonic));
                }).ToList();

            _referenceNote = referenceNote;
            _referenceValue = referenceValue;
        }

        public string Convert(int value, bool isAlt, LabelType type)
        {
            // Example: with reference value 40 and value 43, diff is 3, so the label names the
            // note at distance 3 from the reference, with its octave appended as a number.
            var diff = value - _referenceValue;
            var atDistance = _referenceNote.GetNoteOffsetWithOctaveAtDistance(diff);
            return (isAlt ? _noteOffsetToAltStringMap[(int)atDistance.Note] : _noteOffsetToStringMap[(int)atDistance.Note]) + atDistance.Octave;
        }
    }
}
