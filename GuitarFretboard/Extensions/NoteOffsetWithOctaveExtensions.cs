/*
 * Orders and measures notes given as a pitch-class offset plus an octave number, comparing octave
 * first and offset second. NumberOfNotesToIncluded gives an inclusive semitone count, which
 * underlies the signed distance that GetOffsetFromRoot folds into an interval.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions
{
    internal static class NoteOffsetWithOctaveExtensions
    {
        public static bool LowerThan(this NoteOffsetWithOctave a, NoteOffsetWithOctave b)
        {
            if(a.Octave < b.Octave) return true;
            if (a.Octave > b.Octave) return false;
            if((int)a.Note < (int)b.Note) return true;
            return false;
        }

        public static bool HigherThan(this NoteOffsetWithOctave a, NoteOffsetWithOctave b)
        {
            if (a.Octave > b.Octave) return true;
            if (a.Octave < b.Octave) return false;
            if ((int)a.Note > (int)b.Note) return true;
            return false;
        }

        public static bool EqualTo(this NoteOffsetWithOctave a, NoteOffsetWithOctave b)
        {
            return a.Note== b.Note && a.Octave == b.Octave;
        }

        public static int NumberOfNotesToIncluded(this NoteOffsetWithOctave a, NoteOffsetWithOctave b)
        {
            if (EqualTo(a, b)) return 1;
            
            if (HigherThan(a, b))
            {
                return NumberOfNotesToIncluded(b, a);
            }
            // With a below b, this adds the full octaves between them, the steps from a to the top
            // of its octave, b's offset, and one to count both ends. Offset 9 in octave 2 to
            // offset 2 in octave 3 gives 0 + 3 + 2 + 1 = 6.
            return (12 * (b.Octave - a.Octave -1) )+(12- (int)a.Note) + (int)b.Note +1;
        }

        /// <summary>
        /// Integer division truncates toward zero, so downward moves subtract 11 first to round
        /// down; offset 2 in octave 4 moved by −3 gives (−11 + 2 − 3) / 12 = −1, landing in octave
        /// 3.
        /// </summary>
        public static int GetOctaveOfANoteAtDistance(this NoteOffsetWithOctave note, int distance)
        {
            if(distance>=0)
            {
                return note.Octave + ((((int)note.Note) + distance) / 12);
                
            }
            else
            {
                return note.Octave + ((-11 + (int)note.Note + distance) / 12);
            }
        }

        public static NoteOffsetWithOctave GetNoteOffsetWithOctaveAtDistance(this NoteOffsetWithOctave note, int distance)
        {
            return new NoteOffsetWithOctave
            {
                Octave = note.GetOctaveOfANoteAtDistance(distance),
                Note= (NoteOffset)((int)(note.Note)+distance).MathModulo(12)
            };
        }

        /// <summary>
        /// Takes the inclusive count minus one and negates it unless b is higher, so equal notes
        /// give 0.
        /// </summary>
        public static int GetDistanceToWithDirection(this NoteOffsetWithOctave a, NoteOffsetWithOctave b)
        {
            if(b.HigherThan(a))
            {
                return a.NumberOfNotesToIncluded(b) - 1;
            }
            else
            {
                return -a.NumberOfNotesToIncluded(b) + 1;
            }
        }

        public static IntervalOffset GetOffsetFromRoot(this NoteOffsetWithOctave note, NoteOffsetWithOctave root)
        {
            var distance = root.GetDistanceToWithDirection(note);
            // A negative distance gets 12 added before MathModulo, so −5 becomes 7.
            if(distance < 0)
            {
                return (IntervalOffset)(12 + distance).MathModulo(12);
            }
            return (IntervalOffset)(distance).MathModulo(12);
        }
    }
}
