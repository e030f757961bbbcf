/*
 * Spells notes as a letter plus an accidental count (NoteWithEnharmonic) and works out which such
 * note lies at a given interval from a key. The letter comes from counting letter steps for the
 * interval; the accidental is then set so the sounding distance equals the interval's semitones.
 * Letter positions come from casting a PureNote to PureInterval and reading that interval's
 * semitone count, while pitch classes come from NoteOffset modulo 12. Notes are parsed and written
 * as a letter followed by an accidental suffix, space-separated in lists. A fixed table of
 * same-pitch spellings supplies enharmonic equivalents, used to pick the key spelling whose notes
 * carry the fewest accidentals beyond one sharp or flat.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions
{
    internal static class NoteWithEnharmonicExtensions
    {
        //Returns notes(NoteWithEnharmonic) that are at the specified intervals from the current key
        //Example: root "C#" and intervals "1","2","3","5","6" --> returns "C#","D#","E#","G#","A#".
        public static IEnumerable<NoteWithEnharmonic> GetNotesForIntervals(this NoteWithEnharmonic key, IEnumerable<IntervalWithEnharmonic> intervals) => intervals.Select(key.GetNoteForInterval).ToList();
        //Returns note(NoteWithEnharmonic) that is at the specified interval from the current note being key.
        public static NoteWithEnharmonic GetNoteForInterval(this NoteWithEnharmonic key, IntervalWithEnharmonic interval)
        {
            //we compute the actual PureNote on our interval from the given PureNote (Root's note)
            var result = new NoteWithEnharmonic()
            {
                Note = key.Note.NoteForIntervalFromKey(interval.Interval)
            };
            // Semitones from the key's sounding pitch, accidental included, up to the plain target
            // letter, so this already accounts for the key's own sharp or flat.
            var forwardNominalDistance = key.ForwardDistanceTo(result.Note);
            // Compound intervals fold into one octave here, matching the single-octave distance
            // above.
            var intervalSemitonesAmount =  interval.Interval.GetSemitonesFromRootInsideOctave() + interval.Enharmonic; 
            // The accidental makes up the gap. For instance, if the letters C and E sit at
            // positions 0 and 4, then C# plus a third gives E, distance 4 - (0 + 1) = 3, interval
            // 4, enharmonic 4 - 3 = 1, so E#.
            result.Enharmonic = intervalSemitonesAmount - forwardNominalDistance;
            return result;
        }

        public static NoteWithEnharmonic GetNoteForDescendingInterval(this NoteWithEnharmonic key, IntervalWithEnharmonic interval)
        {
            //we compute the actual PureNote on our interval from the given PureNote (Root's note)
            var result = new NoteWithEnharmonic()
            {
                Note = key.Note.NoteForDescendingIntervalFromKey(interval.Interval)
            };
            // Semitones from the plain target letter up to the key's sounding pitch, the mirror of
            // the forward case.
            var backwardNominalDistance = key.BackwardDistanceTo(result.Note);
            var intervalSemitonesAmount = interval.Interval.GetSemitonesFromRootInsideOctave() + interval.Enharmonic;
            // The sign is reversed because the target lies below the key. For instance, if C and A
            // sit at positions 0 and 9, then C down a third gives A, wrapped to -3, distance 0 -
            // (-3) = 3, interval 4, enharmonic 3 - 4 = -1, so Ab.
            result.Enharmonic = backwardNominalDistance - intervalSemitonesAmount;
            return result;
        }

        //Return semitones(int) count between positions of two notes(PureNote).
        //a(NoteWithEnharmonic) is treated as a basis to which b(PureNote) is compared, so this function is not commutative.
        public static int ForwardDistanceTo(this NoteWithEnharmonic a, PureNote b)
        {
            var semitonesFromA = ((PureInterval)a.Note).GetSemitonesFromRootInsideOctave();
            var semitonesFromB = ((PureInterval)b).GetSemitonesFromRootInsideOctave();
            // Moves b an octave up when it is below a, so the distance counts upward. Equal
            // letters give 0 minus a's accidental.
            if(semitonesFromB < semitonesFromA) semitonesFromB += 12;
            // a's accidental shifts the starting pitch, so a sharp key shortens the distance by
            // one semitone.
            var distance = semitonesFromB - (semitonesFromA + a.Enharmonic);
            return distance;
        }
        //Return semitones(int) count between positions of two notes(PureNote).
        //a(NoteWithEnharmonic) is treated as a basis to which b(PureNote) is compared, so this function is not commutative.
        //That's the same as above just moving backwards
        public static int BackwardDistanceTo(this NoteWithEnharmonic a, PureNote b)
        {
            var semitonesFromA = ((PureInterval)a.Note).GetSemitonesFromRootInsideOctave();
            var semitonesFromB = ((PureInterval)b).GetSemitonesFromRootInsideOctave();
            // Moves b an octave down when it is above a, so the distance counts downward.
            if (semitonesFromB > semitonesFromA) semitonesFromB -= 12;
            var distance = semitonesFromA + a.Enharmonic - semitonesFromB;
            return distance;
        }

        public static NoteWithEnharmonic ToNoteWithEnharmonic(this string str)
        {
            // A single character is a bare letter with no accidental.
            if(str.Length == 1)
            {
                return new()
                {
                    Note = str.ToPureNote(),
                    Enharmonic = 0
                };
            }
            // The first character is the letter and everything after it is the accidental suffix,
            // parsed by StrToEnharmonic.
            var notePart = str[..1];
            var enharmonicPart = str[1..];
            return new NoteWithEnharmonic()
            {
                Note = notePart.ToPureNote(),
                Enharmonic = enharmonicPart.StrToEnharmonic()
            };
        }

        /// <summary>
        /// Written as the letter's enum name followed by EnharmonicToStr of the accidental, the
        /// inverse of ToNoteWithEnharmonic for strings.
        /// </summary>
        public static string Serialize(this NoteWithEnharmonic noteWithEnharmonic) => $"{noteWithEnharmonic.Note}{noteWithEnharmonic.Enharmonic.EnharmonicToStr()}";
        public static string Serialize(this IEnumerable<NoteWithEnharmonic> noteWithEnharmonic) => System.String.Join(' ', noteWithEnharmonic.Select(x => Serialize(x)));
        /// <summary>
        /// Expects the space-separated format produced by the Serialize overload for lists.
        /// </summary>
        public static List<NoteWithEnharmonic> DeserializeNotesWithEnharmonics(this string str) => str.Split(' ').Select(x => x.ToNoteWithEnharmonic()).ToList();

        /// <summary>
        /// Each space-separated group is split on '|' into spellings of one pitch.
        /// GetEnharmonicEquivalents indexes this list by the integer value of ToOffset, so group
        /// order must follow NoteOffset's values 0 to 11.
        /// </summary>
        private static List<List<NoteWithEnharmonic>> _notesOptions = "A#x|B#|C|Dbb Bx|C#|Db|Ebbb B#x|Cx|D|Ebb|Fbbb C#x|D#|Eb|Fbb Dx|E|Fb|Gbbb D#x|E#|F|Gbb Ex|F#|Gb|Abbb E#x|Fx|G|Abb F#x|G#|Ab|Bbbb Gx|A|Bbb|Cbbb G#x|A#|Bb|Cbb Ax|B|Cb|Dbbb".Split(' ').Select(x => x.Split('|').Select(a => a.ToNoteWithEnharmonic()).ToList()).ToList();
        /// <summary>
        /// Adds the accidental to the letter's NoteOffset and wraps modulo 12, so a flat on the
        /// lowest offset lands on 11 instead of going negative.
        /// </summary>
        public static NoteOffset ToOffset(this NoteWithEnharmonic note) => (NoteOffset)((int)note.Note.ToStaticNote() + note.Enharmonic).MathModulo(12);
        public static NoteWithEnharmonic ToNoteWithEnharmonic(this NoteOffset note) => new NoteWithEnharmonic() { Note = note.ToPureNote(), Enharmonic = note.ToEnharmonic() };
        /// <summary>
        /// Returns every other spelling in the same pitch group; only an exact match on both letter
        /// and accidental is removed.
        /// </summary>
        public static IEnumerable<NoteWithEnharmonic> GetEnharmonicEquivalents(this NoteWithEnharmonic note) => _notesOptions[(int)note.ToOffset()].Where(x => !(x.Note == note.Note && x.Enharmonic == note.Enharmonic)).ToList();
        public static IEnumerable<NoteWithEnharmonic> ListEnharmonicEquivalentsIncludingSourceNote(this NoteWithEnharmonic note)
        {
            // Only plain letters and single sharps or flats are accepted.
            if(Math.Abs(note.Enharmonic) > 1) throw new ArgumentException("Not supported note. Note's Enharmonic has to be in -1..1 range");
            // Keeps only equivalents with at most one sharp or flat, so at most one alternative
            // spelling is normally left.
            var equivalents = note.GetEnharmonicEquivalents().Where(x => Math.Abs(x.Enharmonic) <= 1).ToList();
            if (!equivalents.Any())
            {
                //return already ordered list
                return new[] { note };
            }
            // Only the first remaining equivalent is paired with the note. For instance, an
            // equivalent C with +1 and the note D with -1 come back as C first.
            return OrderTwoEnharmonicEquivalents(new[] { equivalents.First(), note });
        }
        public static IEnumerable<NoteWithEnharmonic> OrderTwoEnharmonicEquivalents(this IEnumerable<NoteWithEnharmonic> equivalents)
        {
            if(equivalents.Count() != 2) throw new ArgumentException("List has to contain only 2 notes");
            // All is used, so this throws only when both notes lie outside the -1..1 range.
            if(equivalents.All(x => Math.Abs(x.Enharmonic) > 1)) throw new ArgumentException("List has to contain only notes with Enharmonic being in -1..1 range");
            var first = equivalents.First();
            var second = equivalents.Last();
            // A natural comes first; between two accidentals the sharp (+1) comes first; in every
            // other case the second note is placed first.
            if (first.Enharmonic == 0) 
            {
                return new NoteWithEnharmonic[] { first, second };
            } else if (second.Enharmonic == 0)
            {
                return new NoteWithEnharmonic[] { second, first };
            } else if (first.Enharmonic == 1)
            {
                return new NoteWithEnharmonic[] { first, second };
            } else
            {
                // first enharmonic eqv is -1 and second is 1
                return new NoteWithEnharmonic[] { second, first };
            }
        }
        /// <summary>
        /// Tries each spelling of the root from ListEnharmonicEquivalentsIncludingSourceNote, so
        /// the root's accidental must be in -1..1 or that call throws.
        /// </summary>
        public static NoteWithEnharmonic GetEquivalentWithLeastDoubleSharpsFlatsForIntervals(this NoteWithEnharmonic root, IEnumerable<IntervalWithEnharmonic> intervals)
        {
            var equivalents = root.ListEnharmonicEquivalentsIncludingSourceNote();
            // OrderBy is stable, so on equal totals the earlier spelling in the ordered list comes
            // first.
            var orderedFromLeastDoubleShapsFlats = equivalents.Select(x => (x, SumDoubleSharpsFlats(x, intervals))).OrderBy(x => x.Item2).ToList();
            // A tie across all candidates returns the root as given instead of the reordered first
            // candidate. Totals of, say, 3 and 0 return the candidate with 0.
            if(orderedFromLeastDoubleShapsFlats.All(x => x.Item2 == orderedFromLeastDoubleShapsFlats.First().Item2))
            {
                return root;
            }
            return orderedFromLeastDoubleShapsFlats.First().Item1;
        }
        internal static int SumDoubleSharpsFlats(NoteWithEnharmonic note, IEnumerable<IntervalWithEnharmonic> intervals)
        {
            var notes = note.GetNotesForIntervals(intervals);
            // Single sharps and flats add nothing; a note with accidental +2 or -2 adds 2, so
            // larger accidentals weigh more.
            return notes.Where(n => Math.Abs(n.Enharmonic) > 1).Sum(x => Math.Abs(x.Enharmonic));
        }
    }

    internal static class NumberExtensions
    {
        public static int MathModulo(this int number, int modulo)
        {
            /* For example -1%3 is -1 while we expect 2. Whilst (-1).MathModulo(3) is 2. */
            var result = number % modulo;
            return result >= 0 ? result : result + modulo;
        }
    }

    internal static class PureIntervalExtensions
    {
        /// <summary>
        /// Ninth, eleventh and thirteenth fold to 2, 5 and 9. Any unlisted value gives 0.
        /// </summary>
        public static int GetSemitonesFromRootInsideOctave(this PureInterval pureInterval) => pureInterval switch
        {
            PureInterval.Unison => 0,
            PureInterval.Second => 2,
            PureInterval.Third => 4,
            PureInterval.Forth => 5,
            PureInterval.Fifth => 7,
            PureInterval.Sixth => 9,
            PureInterval.Seventh => 11,
            PureInterval.Ninth => 14 % 12, // this is just 2 semitones higher than the root inside the octave
            PureInterval.Eleventh => 17 % 12, // 17 semitones from root is 5 semitones in the given octave 
            PureInterval.Thirteenth => 21 % 12, // 21 in the given octave is 9
            _ => 0
        };
        /// <summary>
        /// Keeps the octave for compound intervals, so a ninth is 14 rather than 2.
        /// </summary>
        public static int GetSemitonesFromRoot(this PureInterval pureInterval) => pureInterval switch
        {
            PureInterval.Unison => 0,
            PureInterval.Second => 2,
            PureInterval.Third => 4,
            PureInterval.Forth => 5,
            PureInterval.Fifth => 7,
            PureInterval.Sixth => 9,
            PureInterval.Seventh => 11,
            PureInterval.Ninth => 12 + 2,
            PureInterval.Eleventh => 12 + 5,
            PureInterval.Thirteenth => 12 + 9,
            _ => 0
        };
        /// <summary>
        /// Counts letter steps rather than semitones; NoteForIntervalFromKey feeds this to
        /// OffsetNote.
        /// </summary>
        public static int GetPureNoteOffsetFromRoot(this PureInterval pureInterval) => pureInterval switch
        {
            PureInterval.Unison => 0,
            PureInterval.Second => 1,
            PureInterval.Third => 2,
            PureInterval.Forth => 3,
            PureInterval.Fifth => 4,
            PureInterval.Sixth => 5,
            PureInterval.Seventh => 6,
            // we can just treat those notes as notes higher in octave so the equivalent is the same as for  
            // PureInterval.Second | PureInterval.Forth | PureInterval.Sixth
            PureInterval.Ninth => 1, // for purposes of this ordering we will be treating this as PureInterval.Second
            PureInterval.Eleventh => 3, // for purposes of this ordering we will be treating this as PureInterval.Forth
            PureInterval.Thirteenth => 5, // for purposes of this ordering we will be treating this as PureInterval.Sixth
            _ => 0,
        };
        /// <summary>
        /// Takes the interval number such as 3 or 9; 8, 10, 12 and anything above 13 throw.
        /// </summary>
        public static PureInterval ToPureInterval(this int number)
        {
            return number switch
            {
                1 => PureInterval.Unison,
                2 => PureInterval.Second,
                3 => PureInterval.Third,
                4 => PureInterval.Forth,
                5 => PureInterval.Fifth,
                6 => PureInterval.Sixth,
                7 => PureInterval.Seventh,
                9 => PureInterval.Ninth,
                11 => PureInterval.Eleventh,
                13 => PureInterval.Thirteenth,
                _ => throw new ArgumentException("No such interval")
            };
        }

        public static int GetNumber(this PureInterval interval)
        {
            return interval switch
            {
                PureInterval.Unison => 1,
                PureInterval.Second => 2,
                PureInterval.Third => 3,
                PureInterval.Forth => 4,
                PureInterval.Fifth => 5,
                PureInterval.Sixth => 6,
                PureInterval.Seventh => 7,
                PureInterval.Ninth => 9,
                PureInterval.Eleventh => 11,
                PureInterval.Thirteenth => 13,
                _ => throw new ArgumentException("No such interval")
            };
        }
        /// <summary>
        /// Tritone maps to Fifth, so it is spelled as a lowered fifth rather than a raised fourth.
        /// </summary>
        public static PureInterval ToPureInterval(this IntervalOffset intervalOffset)
        {
            return intervalOffset switch
            {
                IntervalOffset.Unison => PureInterval.Unison,
                IntervalOffset.FlatSecond => PureInterval.Second,
                IntervalOffset.Second => PureInterval.Second,
                IntervalOffset.FlatThird => PureInterval.Third,
                IntervalOffset.Third => PureInterval.Third,
                IntervalOffset.PerfectFourth => PureInterval.Forth,
                IntervalOffset.Tritone => PureInterval.Fifth,
                IntervalOffset.PerfectFifth => PureInterval.Fifth,
                IntervalOffset.FlatSixth => PureInterval.Sixth,
                IntervalOffset.Sixth => PureInterval.Sixth,
                IntervalOffset.FlatSeventh => PureInterval.Seventh,
                IntervalOffset.Seventh => PureInterval.Seventh,
                _ => throw new NotImplementedException("Interval isn't supported")
            };
        }
    }

    internal static class PureNoteExtensions
    {
        /// <summary>
        /// Treats PureNote as seven consecutive values and wraps modulo 7, so stepping -1 from
        /// value 0 gives 6.
        /// </summary>
        public static PureNote OffsetNote(this PureNote note, int offset) => (PureNote)((int)note + offset).MathModulo(7);
        public static PureNote ToPureNote(this string str) => str switch
        {
            "C" => PureNote.C,
            "D" => PureNote.D,
            "E" => PureNote.E,
            "F" => PureNote.F,
            "G" => PureNote.G,
            "A" => PureNote.A,
            "B" => PureNote.B,
            _ => throw new NotSupportedException("No such note: " + str)
        };
        /// <summary>
        /// Gives the natural letter's pitch position, which ToOffset adds the accidental to.
        /// </summary>
        public static NoteOffset ToStaticNote(this PureNote note) => note switch
        {
            PureNote.C => NoteOffset.C,
            PureNote.D => NoteOffset.D,
            PureNote.E => NoteOffset.E,
            PureNote.F => NoteOffset.F,
            PureNote.G => NoteOffset.G,
            PureNote.A => NoteOffset.A,
            PureNote.B => NoteOffset.B,
            _ => throw new NotSupportedException("No such note")
        };

        public static PureNote NoteForIntervalFromKey(this PureNote key, PureInterval interval) => key.OffsetNote(interval.GetPureNoteOffsetFromRoot());
        public static PureNote NoteForDescendingIntervalFromKey(this PureNote key, PureInterval interval) => key.OffsetNote(-interval.GetPureNoteOffsetFromRoot());

        /// <summary>
        /// Sharp offsets map to the letter below, so the accidental from ToEnharmonic must raise
        /// that letter to reach the offset.
        /// </summary>
        public static PureNote ToPureNote(this NoteOffset note) => note switch
        {
            NoteOffset.A => PureNote.A,
            NoteOffset.ASharp => PureNote.A,
            NoteOffset.B => PureNote.B,
            NoteOffset.C => PureNote.C,
            NoteOffset.CSharp => PureNote.C,
            NoteOffset.D => PureNote.D,
            NoteOffset.DSharp => PureNote.D,
            NoteOffset.E => PureNote.E,
            NoteOffset.F => PureNote.F,
            NoteOffset.FSharp => PureNote.F,
            NoteOffset.G => PureNote.G,
            NoteOffset.GSharp => PureNote.G,
            _ => throw new NotSupportedException("No such note")
        };
    }
}
