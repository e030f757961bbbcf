using GuitarFretboard.Models;
using System.Collections.Generic;

namespace GuitarFretboard.Extensions
{
    /// <summary>
    /// Class containing some methods to evalute a <see cref="NoteInfo"/> against another <see cref="NoteInfo"/>.
    /// </summary>
    internal static class NoteInfoExtensions
    {
        /// <summary>
        /// Determines whether this note is lower than the other.
        /// Returns true in the case the parameter has the same note but a lower octave number.
        /// Returns false in the case they have the same note and octave number.
        /// </summary>
        /// <param name="a">The this note.</param>
        /// <param name="b">The other note.</param>
        /// <returns>True in the case this note is lower than the other note.</returns>
        public static bool LowerThan(this NoteInfo a, NoteInfo b)
        {
            if (a.Octave < b.Octave)
            {
                return true;
            }
            else if (a.Octave > b.Octave)
            {
                return false;
            }
            // Within one octave, pitch order runs from C upward, not from A as the enum does, so
            // the raw enum values can't be compared directly. For example, B (2) sits above C (3)
            // in the same octave.
            var orderedOctave = NoteEnumExtensions.BuildOctaveStartingFrom(Note.C);
            var orderesOctaveIndexA = orderedOctave.IndexOf(a.Note);
            var orderedOctaveIndexB = orderedOctave.IndexOf(b.Note);
            // Equal notes give equal indices and so false, which keeps LowerThan strict.
            return orderesOctaveIndexA < orderedOctaveIndexB;
        }

        /// <summary>
        /// Determines whether this note is higher than the other.
        /// Returns true in the case the parameter has the same note but a higher octave number.
        /// Returns false in the case they have the same note and octave number.
        /// </summary>
        /// <param name="a">The this note.</param>
        /// <param name="b">The other note.</param>
        /// <returns>True in the case this note is higher than the other note.</returns>
        public static bool HigherThan(this NoteInfo a, NoteInfo b)
        {
            if (a.Octave > b.Octave)
            {
                return true;
            }
            else if (a.Octave < b.Octave)
            {
                return false;
            }
            // This uses the same C-based ordering as LowerThan, so that HigherThan(a, b) and
            // LowerThan(b, a) always agree.
            var orderedOctave = NoteEnumExtensions.BuildOctaveStartingFrom(Note.C);
            var orderesOctaveIndexA = orderedOctave.IndexOf(a.Note);
            var orderedOctaveIndexB = orderedOctave.IndexOf(b.Note);
            return orderesOctaveIndexA > orderedOctaveIndexB;
        }

        /// <summary>
        /// Determines whether this note and the other have the same value.
        /// </summary>
        /// <param name="a">The this note.</param>
        /// <param name="b">The other note.</param>
        /// <returns>True in the case the two notes have the same value.</returns>
        public static bool EqualTo(this NoteInfo a, NoteInfo b)
        {
            return a.Note == b.Note && a.Octave == b.Octave;
        }

        /// <summary>
        /// Returns the number of notes that are comprised in the range between the two notes.
        /// Both ends are always included.
        /// </summary>
        /// <param name="a">The lower note.</param>
        /// <param name="b">The higher note.</param>
        /// <returns>The number of notes included in the range.</returns>
        public static int NumberOfNotesToIncluded(this NoteInfo a, NoteInfo b)
        {
            // Equal notes are checked first because a note paired with itself is both ends of the
            // range, which counts as one note.
            if (a.EqualTo(b))
            {
                return 1;
            }
            else if (a.HigherThan(b))
            {
                // The arguments are swapped so that the formula below can assume that a is not
                // higher than b.
                return b.NumberOfNotesToIncluded(a);
            }

            // The indices come from the C-based octave because octave numbers change at C. Mixing
            // them with the A-based enum values would be off by up to an octave.
            var orderedOctave = NoteEnumExtensions.BuildOctaveStartingFrom(Note.C);
            var orderesOctaveIndexA = orderedOctave.IndexOf(a.Note);
            var orderedOctaveIndexB = orderedOctave.IndexOf(b.Note);
            // The formula is 12 per full octave in between, plus the rest of a's octave, plus b's
            // position, plus one for the inclusive end. Example: for A2 to C4, A has index 9 and C
            // has index 0, giving 12*(4-2-1) + 12 - 9 + 0 + 1 = 16.
            return 12 * (b.Octave - a.Octave - 1) + 12 - orderesOctaveIndexA + orderedOctaveIndexB + 1;
        }

        /// <summary>
        /// Gets all the notes included in the range between the two notes.
        /// Both ends are always included.
        /// </summary>
        /// <param name="startNote">The first note.</param>
        /// <param name="endNote">The second note.</param>
        /// <returns></returns>
        public static IEnumerable<NoteInfo> GetNotesRangeTo(this NoteInfo startNote, NoteInfo endNote)
        {
            var notes = new List<NoteInfo>();
            var notesToBeIncluded = startNote.NumberOfNotesToIncluded(endNote);
            // A working copy is stepped forward so that startNote is never changed. Each step adds
            // a fresh copy, so the list items do not share state.
            var temporaryNote = startNote.Copy();
            for (int i = 0; i < notesToBeIncluded; i++)
            {
                notes.Add(temporaryNote.Copy());
                // Steps one semitone in enum order and wraps from G# (11) back to A (0).
                temporaryNote.Note = (Note)(((int)temporaryNote.Note + 1) % 12);
                // The octave goes up on reaching C, which keeps this in step with the C-based
                // counting in NumberOfNotesToIncluded.
                if (temporaryNote.Note == Note.C)
                {
                    temporaryNote.Octave++;
                }
            }
            return notes;
        }

        /// <summary>
        /// Gets the <see cref="NoteInfo"/> representing the note found by moving the original <paramref name="root"/> of the <paramref name="interval"/> amount moving forward.
        /// If <paramref name="maxNote"/> is defined and the result note is more than the <paramref name="maxNote"/> the method will return null.
        /// </summary>
        /// <param name="root">The original <see cref="NoteInfo"/> on top of which the operation is to be performed.</param>
        /// <param name="interval">The <see cref="Interval"/> to perform.</param>
        /// <param name="maxNote">The maximum note that is allowed to be returned by the operation.</param>
        /// <returns>The <see cref="NoteInfo"/> representing the result note. Or null in the case the result is more than <paramref name="maxNote"/>.</returns>
        public static NoteInfo GetIntervalNoteForward(this NoteInfo root, Interval interval, NoteInfo maxNote = null)
        {
            return root.GetIntervalNoteForward((int)interval, maxNote);
        }

        /// <summary>
        /// Gets the <see cref="NoteInfo"/> representing the note found by moving the original <paramref name="root"/> of the <paramref name="numberOfSemitones"/> amount forward.
        /// If <paramref name="maxNote"/> is defined and the result note is more than the <paramref name="maxNote"/> the method will return null.
        /// </summary>
        /// <param name="root">The original <see cref="NoteInfo"/> on top of which the operation is to be performed.</param>
        /// <param name="numberOfSemitones">The number of semitones that are to be included in the operation.</param>
        /// <param name="maxNote">The maximum note that is allowed to be returned by the operation.</param>
        /// <returns>The <see cref="NoteInfo"/> representing the result note. Or null in the case the result is more than <paramref name="maxNote"/>.</returns>
        public static NoteInfo GetIntervalNoteForward(this NoteInfo root, int numberOfSemitones, NoteInfo maxNote = null)
        {
            var currentNote = root.Note;
            var currentOctave = root.Octave;
            // Zero or a negative count skips the loop and returns a new note equal to root.
            for (int i = 0; i < numberOfSemitones; i++)
            {
                currentNote = (Note)(((int)currentNote + 1) % 12);
                if (currentNote == Note.C)
                {
                    currentOctave++;
                }
                // This returns null as soon as maxNote is reached with steps still left, since
                // any later result is past maxNote. A result exactly equal to maxNote is returned.
                if (maxNote is not null && i < numberOfSemitones - 1 && currentNote == maxNote.Note && currentOctave == maxNote.Octave)
                {
                    return null;
                }
            }

            return new NoteInfo
            {
                Note = currentNote,
                Octave = currentOctave
            };
        }

        /// <summary>
        /// Gets the <see cref="NoteInfo"/> representing the note found by moving the original <paramref name="root"/> of the <paramref name="interval"/> amount moving backwards.
        /// If <paramref name="minNote"/> is defined and the result note is less than the <paramref name="minNote"/> the method will return null.
        /// </summary>
        /// <param name="root">The original <see cref="NoteInfo"/> on top of which the operation is to be performed.</param>
        /// <param name="interval">The <see cref="Interval"/> to perform.</param>
        /// <param name="minNote">The minimum note that is allowed to be returned by the operation.</param>
        /// <returns>The <see cref="NoteInfo"/> representing the result note. Or null in the case the result is less than <paramref name="minNote"/>.</returns>
        public static NoteInfo GetIntervalNoteBackward(this NoteInfo root, Interval interval, NoteInfo minNote = null)
        {
            return root.GetIntervalNoteBackward((int)interval, minNote);
        }

        /// <summary>
        /// Gets the <see cref="NoteInfo"/> representing the note found by moving the original <paramref name="root"/> of the <paramref name="numberOfSemitones"/> amount backwards.
        /// If <paramref name="minNote"/> is defined and the result note is less than the <paramref name="minNote"/> the method will return null.
        /// </summary>
        /// <param name="root">The original <see cref="NoteInfo"/> on top of which the operation is to be performed.</param>
        /// <param name="numberOfSemitones">The number of semitones that are to be included in the operation.</param>
        /// <param name="minNote">The minimum note that is allowed to be returned by the operation.</param>
        /// <returns>The <see cref="NoteInfo"/> representing the result note. Or null in the case the result is less than <paramref name="minNote"/>.</returns>
        public static NoteInfo GetIntervalNoteBackward(this NoteInfo root, int numberOfSemitones, NoteInfo minNote = null)
        {
            var currentNote = root.Note;
            var currentOctave = root.Octave;
            for (int i = 0; i < numberOfSemitones; i++)
            {
                // Stepping back from A (0) wraps to G# (11). Decrementing instead would produce an
                // undefined enum value.
                if ((int)currentNote == 0)
                {
                    currentNote = Note.GSharp;
                }
                else
                {
                    currentNote--;
                }
                // The octave drops when moving from C down to B, which mirrors the forward
                // increment at C.
                if (currentNote == Note.B)
                {
                    currentOctave--;
                }
                // Just as with maxNote going forward, reaching minNote with steps still left gives
                // null, while a result equal to minNote is returned.
                if (minNote is not null && i < numberOfSemitones - 1 && currentNote == minNote.Note && currentOctave == minNote.Octave)
                {
                    return null;
                }
            }

            return new NoteInfo
            {
                Note = currentNote,
                Octave = currentOctave
            };
        }

        /// <summary>
        /// Returns the <see cref="string"/> representing the note passed mapped according to a list of string that can be used to specify localized note strings.
        /// </summary>
        /// <param name="noteInfo">The note to be mapped to string.</param>
        /// <param name="noteNameMap">The list of possible strings translating the note's names letter by letter. Letter order: "A", "A#", "B", "C", "C#", "D", "D#", "E", "F", "F#", "G", "G#".</param>
        /// <returns>The <see cref="string"/> representing the note passed properly mapped according to <paramref name="noteNameMap"/>.</returns>
        public static string ToNoteString(this NoteInfo noteInfo, List<string> noteNameMap)
        {
            // The octave number is appended right after the mapped name, with no separator, for
            // example "C#4".
            return $@"{noteInfo.Note.MapToString(noteNameMap)}{noteInfo.Octave}";
        }
    }
}
