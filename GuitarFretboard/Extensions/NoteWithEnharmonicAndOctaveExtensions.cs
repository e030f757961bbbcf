/*
 * Handles notes that carry a letter, an accidental and an octave. It converts them to and from
 * text made of the note name followed by octave digits, copies and compares them, and counts or
 * lists the pitch classes between two of them. Comparisons go through ToOffset, so spelling is
 * ignored. ToNoteOffsetWithOctave hands the same pitch to the offset-based helpers.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.Extensions
{
    public static class NoteWithEnharmonicAndOctaveExtensions
    {
        public static string SerializeWithOctave(this NoteWithEnharmonicAndOctave noteWithAndOctaveEnharmonic)
        {
            return noteWithAndOctaveEnharmonic.Serialize() + noteWithAndOctaveEnharmonic.Octave.ToString();
        }

        public static string Serialize(this IEnumerable<NoteWithEnharmonicAndOctave> notesWithEnharmonicAndOctave)
        {
            return String.Join(" ", notesWithEnharmonicAndOctave.Select(x => x.SerializeWithOctave()));
        }

        public static NoteWithEnharmonicAndOctave ToNoteWithEnharmonicAndOctave(this string str)
        {
            // The note text ends at the first digit and the rest is parsed as the octave, so "C#4"
            // splits into "C#" and "4"; input with no digit makes the index −1 and Substring
            // throws.
            var index = str.IndexOfAny(new char[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9' });

            var noteSerialized = str.Substring(0, index);
            var octaveSerialized = str[index..];
            var noteWithEnharmonic = noteSerialized.ToNoteWithEnharmonic();
            return new NoteWithEnharmonicAndOctave
            {
                Note = noteWithEnharmonic.Note,
                Enharmonic = noteWithEnharmonic.Enharmonic,
                Octave = Int32.Parse(octaveSerialized)
            };
        }

        public static List<NoteWithEnharmonicAndOctave> DeserializeNotesWithEnharmonicsAndOctave(this string str)
        {
            // Splits on single spaces with no empty-input check, so an empty string becomes one
            // token without a digit and throws.
            return str.Split(" ").Select(x => x.ToNoteWithEnharmonicAndOctave()).ToList();
        }

        public static NoteWithEnharmonicAndOctave Copy(this NoteWithEnharmonicAndOctave note)
        {
            return new NoteWithEnharmonicAndOctave
            {
                Enharmonic = note.Enharmonic,
                Note = note.Note,
                Octave = note.Octave
            };
        }


        /// <summary>
        /// Ordering and equality use ToOffset rather than letter and accidental, so two spellings
        /// with the same offset in the same octave count as equal.
        /// </summary>
        public static bool LowerThan(this NoteWithEnharmonicAndOctave a, NoteWithEnharmonicAndOctave b)
        {
            if (a.Octave < b.Octave) return true;
            if (a.Octave > b.Octave) return false;
            if (a.ToOffset() < b.ToOffset()) return true;
            return false;
        }

        public static bool HigherThan(this NoteWithEnharmonicAndOctave a, NoteWithEnharmonicAndOctave b)
        {
            if (a.Octave > b.Octave) return true;
            if (a.Octave < b.Octave) return false;
            if (a.ToOffset() > b.ToOffset()) return true;
            return false;
        }

        public static bool EqualTo(this NoteWithEnharmonicAndOctave a, NoteWithEnharmonicAndOctave b)
        {
            return (a.ToOffset() == b.ToOffset() && a.Octave == b.Octave);
        }

        /// <summary>
        /// Uses the same inclusive semitone count and swap-to-ascending order as the
        /// offset-with-octave version, with offsets taken from ToOffset.
        /// </summary>
        public static int NumberOfNotesToIncluded(this NoteWithEnharmonicAndOctave a, NoteWithEnharmonicAndOctave b)
        {
            if (a.EqualTo(b)) return 1;
            
            if (a.HigherThan(b))
            {
                return b.NumberOfNotesToIncluded(a);
            }
            return (12 * (b.Octave - a.Octave - 1)) + (12 - (int)a.ToOffset()) + (int)b.ToOffset() + 1;
        }

        /// <summary>
        /// Uses the same round-down rule for negative distances as the offset-with-octave version.
        /// </summary>
        public static int GetOctaveOfANoteAtDistance(this NoteWithEnharmonicAndOctave note, int distance)
        {
            if (distance >= 0)
            {
                return note.Octave + ((((int)note.ToOffset()) + distance) / 12);

            }
            else
            {
                return note.Octave + ((-11 + (int)note.ToOffset() + distance) / 12);
            }
        }
        
        /// <summary>
        /// After the pair is ordered, a gap of two or more octaves returns every note. Skip and
        /// Take index MusicConstants.Notes by offset value, so each entry's position must equal its
        /// offset.
        /// </summary>
        public static IEnumerable<NoteOffset> GetNoteDistinctOffsetsInRangeTo(this NoteWithEnharmonicAndOctave a, NoteWithEnharmonicAndOctave b)
        {
            if(a.HigherThan(b))
            {
                return b.GetNoteDistinctOffsetsInRangeTo(a);
            }

            if(b.Octave-a.Octave>1)
            {
                return MusicConstants.Notes;
            }
            else if(b.Octave - a.Octave==1)
            {
                // For notes one octave apart, the offsets from a up to the top are joined with
                // those from the bottom up to b, e.g. 9 and 2 give 9, 10, 11, 0, 1, 2; Distinct
                // removes the overlap when b's offset is at or above a's.
                List<NoteOffset> notesThirdOctave= new List<NoteOffset>();
                notesThirdOctave.AddRange(MusicConstants.Notes.Skip((int)a.ToOffset()));
                notesThirdOctave.AddRange(MusicConstants.Notes.Take((int)b.ToOffset()+1));
                return notesThirdOctave.Distinct().ToList();
            }
            else
            {
                // In the same octave, the result is offsets a through b inclusive, e.g. 4 to 7
                // gives 4, 5, 6, 7.
                return MusicConstants.Notes.Skip((int)a.ToOffset()).Take((int)b.ToOffset()-(int)a.ToOffset()+1).ToList();
            }
        }

        /// <summary>
        /// Drops the spelling and keeps the offset and octave, so the offset-with-octave helpers
        /// can be used.
        /// </summary>
        public static NoteOffsetWithOctave ToNoteOffsetWithOctave(this NoteWithEnharmonicAndOctave noteWithEnharmonicAndOctave)
        {
            return new NoteOffsetWithOctave
            {
                Note = noteWithEnharmonicAndOctave.ToOffset(),
                Octave = noteWithEnharmonicAndOctave.Octave
            };
        }
    }
}
