/*
 * Handles the twelve pitch-class note offsets: it measures wrapped distances between them, builds
 * rotated octaves, converts between notes and intervals above a root, and reads and writes
 * sharp-only text forms. Rotated octaves are built once into a static table. GetOctaveStartingFrom
 * returns rows from that table and GetNoteIntervalsRelatedToRoot walks them. GetIntervalNotes and
 * GetIntervalNoteRelativeToRoot map intervals back to notes.
 */
using GuitarFretboard.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GuitarFretboard.Extensions
{
    internal static class NoteEnumExtensions
    {
        /// <summary>
        /// GetOctaveStartingFrom indexes this table by (int)root, so each row's position must equal
        /// its root's numeric value.
        /// </summary>
        private static readonly List<NoteOffset>[] _octaves = new List<NoteOffset>[]
        {
            BuildOctaveStartingFrom(NoteOffset.C),
            BuildOctaveStartingFrom(NoteOffset.CSharp),
            BuildOctaveStartingFrom(NoteOffset.D),
            BuildOctaveStartingFrom(NoteOffset.DSharp),
            BuildOctaveStartingFrom(NoteOffset.E),
            BuildOctaveStartingFrom(NoteOffset.F),
            BuildOctaveStartingFrom(NoteOffset.FSharp),
            BuildOctaveStartingFrom(NoteOffset.G),
            BuildOctaveStartingFrom(NoteOffset.GSharp),
            BuildOctaveStartingFrom(NoteOffset.A),
            BuildOctaveStartingFrom(NoteOffset.ASharp),
            BuildOctaveStartingFrom(NoteOffset.B),
        };
        
        /// <summary>
        /// Reduces (to − from) with MathModulo by 12, so octaves play no part; BackwardDistanceTo
        /// only swaps the operands to measure downward.
        /// </summary>
        public static int ForwardDistanceTo(this NoteOffset from, NoteOffset to)
        {
            return (((int)to - (int)from)).MathModulo(12);
        }
        
        public static int BackwardDistanceTo(this NoteOffset from, NoteOffset to)
        {
            return (((int)from - (int)to)).MathModulo(12);
        }

        /// <summary>
        /// Entry i is (root + i) % 12, so the list starts at root and wraps past 11 back to 0; root
        /// 9 gives 9, 10, 11, 0, 1 … 8.
        /// </summary>
        public static List<NoteOffset> BuildOctaveStartingFrom(this NoteOffset root)
        {
            List<NoteOffset> octave = new List<NoteOffset>();
            for (int i = 0; i < 12; i++)
            {
                octave.Add((NoteOffset)(((int)root+i)%12));
            }
            return octave;
        }

        /// <summary>
        /// Returns the cached list itself, so callers with the same root share one instance and
        /// must not modify it.
        /// </summary>
        public static List<NoteOffset> GetOctaveStartingFrom(this NoteOffset root)
        {
            return _octaves[(int)root];
        }
        
        /// <summary>
        /// Keeps the intervals' order and any duplicates; root 9 with intervals 0, 4, 7 gives 9, 1,
        /// 4.
        /// </summary>
        public static IEnumerable<NoteOffset> GetIntervalNotes(this NoteOffset root, IEnumerable<IntervalOffset> intervals)
        {
            List<NoteOffset> notes = new List<NoteOffset>();

            foreach (var interval in intervals)
            {
                NoteOffset note = (NoteOffset)(((int)root + (int)interval) % 12);
                notes.Add(note);
            }

            return notes;
        }
        
        /// <summary>
        /// Walks the octave that starts at root and records the position of each note found in
        /// notes. The result is therefore sorted by interval, ignores input order and lists a
        /// repeated note once; root 9 with notes 4 and 9 gives 0 and 7, and empty notes give an
        /// empty list.
        /// </summary>
        public static IEnumerable<IntervalOffset> GetNoteIntervalsRelatedToRoot(this NoteOffset root, IEnumerable<NoteOffset> notes)
        {
            List<NoteOffset> octave = root.GetOctaveStartingFrom();
            List<IntervalOffset> intervals = new List<IntervalOffset>();

            foreach (NoteOffset noteOffset in octave)
            {
                if (notes.Contains(noteOffset))
                {
                    intervals.Add((IntervalOffset)octave.IndexOf(noteOffset));
                }
            }

            return intervals;
        }
        
        public static NoteOffset GetIntervalNoteRelativeToRoot(this NoteOffset root, IntervalOffset interval)
        {
            return (NoteOffset)(((int)root + (int)interval) % 12);
        }
        
        /// <summary>
        /// Each named note maps to the one three semitones below it, e.g. A to F# and C to A; any
        /// other value throws.
        /// </summary>
        public static NoteOffset OldNoteOffsetToNewNoteOffset(this NoteOffset note)
        {
            switch (note)
            {
                case NoteOffset.A:
                    return NoteOffset.FSharp;
                case NoteOffset.ASharp:
                    return NoteOffset.G;
                case NoteOffset.B:
                    return NoteOffset.GSharp;
                case NoteOffset.C:
                    return NoteOffset.A;
                case NoteOffset.CSharp:
                    return NoteOffset.ASharp;
                case NoteOffset.D:
                    return NoteOffset.B;
                case NoteOffset.DSharp:
                    return NoteOffset.C;
                case NoteOffset.E:
                    return NoteOffset.CSharp;
                case NoteOffset.F:
                    return NoteOffset.D;
                case NoteOffset.FSharp:
                    return NoteOffset.DSharp;
                case NoteOffset.G:
                    return NoteOffset.E;
                case NoteOffset.GSharp:
                    return NoteOffset.F;
                default: throw new NotSupportedException("No such note offset");
            }
        }

        /// <summary>
        /// Spells with sharps only, using the same strings DeserializeNoteOffset matches, so the
        /// two round-trip.
        /// </summary>
        public static string Serialize(this NoteOffset noteOffset)
        {
            switch (noteOffset)
            {
                case NoteOffset.C: return "C";
                case NoteOffset.CSharp: return "C#";
                case NoteOffset.D: return "D";
                case NoteOffset.DSharp: return "D#";
                case NoteOffset.E: return "E";
                case NoteOffset.F: return "F";
                case NoteOffset.FSharp: return "F#";
                case NoteOffset.G: return "G";
                case NoteOffset.GSharp: return "G#";
                case NoteOffset.A: return "A";
                case NoteOffset.ASharp: return "A#";
                case NoteOffset.B: return "B";
                default: throw new NotSupportedException("No such note offset");
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive on the twelve sharp spellings; anything else, null
        /// included, reaches the throwing default.
        /// </summary>
        public static NoteOffset DeserializeNoteOffset(this string serializedNoteOffset)
        {
            switch (serializedNoteOffset)
            {
                case "C": return NoteOffset.C;
                case "C#": return NoteOffset.CSharp;
                case "D": return NoteOffset.D;
                case "D#": return NoteOffset.DSharp;
                case "E": return NoteOffset.E;
                case "F": return NoteOffset.F;
                case "F#": return NoteOffset.FSharp;
                case "G": return NoteOffset.G;
                case "G#": return NoteOffset.GSharp;
                case "A": return NoteOffset.A;
                case "A#": return NoteOffset.ASharp;
                case "B": return NoteOffset.B;
                default: throw new NotSupportedException("No such note offset");
            }
        }

        /// <summary>
        /// An empty sequence gives an empty string, which DeserializeNoteOffsets turns back into an
        /// empty result.
        /// </summary>
        public static string Serialize(this IEnumerable<NoteOffset> noteOffsets)
        {
            return String.Join(" ", noteOffsets.Select(x => x.Serialize()));
        }

        public static IEnumerable<NoteOffset> DeserializeNoteOffsets(this string serializedNoteOffsets)
        {
            // Without this guard an empty string would split into one empty token that fails to
            // parse.
            if (string.IsNullOrWhiteSpace(serializedNoteOffsets)) return Array.Empty<NoteOffset>();
            // Doubled, leading or trailing spaces yield empty tokens that throw. ToList parses
            // everything at once, so a bad token fails here rather than during later enumeration.
            return serializedNoteOffsets
                .Split(" ")
                .Select(DeserializeNoteOffset)
                .ToList();
        }
    }
}
