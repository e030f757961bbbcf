/*
 * Builds a string-by-fret grid of notes from a tuning, each note carrying its pitch, octave, fret
 * and string index, and labels every note in an existing grid with its interval above a chosen
 * root.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal class FretboardService : IFretboardService
    {
        /// <summary>
        /// The outer list follows tuning order and each string has numberOfFrets + 1 entries, with
        /// fret 0 as the open string.
        /// </summary>
        public List<List<T>> GenerateFretboardNotes<T>(int numberOfFrets, IEnumerable<NoteWithEnharmonicAndOctave> tuning) where T : FretboardNote, new()
        {
            int numberOfStrings = tuning.Count();
            List<List<T>> fretboard = new();

            for (int stringIndex = 0; stringIndex < numberOfStrings; stringIndex++)
            {
                var fretboardString = new List<T>();

                int currentOctave = tuning.ElementAt(stringIndex).Octave;
                var currentNote = tuning.ElementAt(stringIndex).ToOffset();

                for (int j = 0; j < numberOfFrets + 1; j++)
                {
                    var note = new T
                    {
                        Note = currentNote,
                        Octave = currentOctave,
                        Fret = j,
                        String = stringIndex,
                    };

                    fretboardString.Add(note);

                    // The octave rises after B, so an open B2 string gives B2 at fret 0 and C3 at
                    // fret 1.
                    if (currentNote == NoteOffset.B)
                    {
                        currentOctave++;
                    }

                    currentNote = (NoteOffset)((int)currentNote + 1).MathModulo(12);
                }

                fretboard.Add(fretboardString);
            }

            return fretboard;
        }

        public void ApplyInvervals<T>(List<List<T>> fretboard, NoteOffset root) where T : FretboardNoteWithInterval
        {
            foreach (var stringIndex in fretboard)
            {
                foreach (var fret in stringIndex)
                {
                    fret.Interval = GetIntervalRelativeToRoot(root, fret.Note);
                }
            }
        }

        /// <summary>
        /// Lists the twelve notes upward from root, so a note's index is its distance above root; a
        /// note three steps above root, counting past the wrap, gives interval 3.
        /// </summary>
        private IntervalOffset GetIntervalRelativeToRoot(NoteOffset root, NoteOffset note)
        {
            NoteOffset[] notes = new NoteOffset[12];
            NoteOffset current = root;

            for (int i = 0; i < 12; i++)
            {
                notes[i] = current;
                current = (NoteOffset)(((int)current + 1) % 12);
            }

            return (IntervalOffset)Array.IndexOf(notes, note);
        }
    }
}
