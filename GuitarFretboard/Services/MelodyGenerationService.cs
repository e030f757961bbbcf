/*
 * Generates a random single-line melody as a list of pitches on a sixteenth-note grid, where a
 * null entry is a slot with no new note. Generate first builds every scale pitch between the range
 * bounds with GetNotesOnRange. It then picks a short chord progression and walks bar by bar. The
 * first note of each bar is a chord tone near the current pitch, and later notes are weighted
 * random steps inside a one-octave window. A rhythm length drawn through GetRandomNoteType sets
 * how many null slots go before each note. The notes collected as TrackNote records are finally
 * cut to the note cap and padded with trailing silence, while PrintTrack and its helpers format
 * the same records as text rows.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    /// <summary>
    /// Both weighted pickers are instance fields that are re-initialized right before each draw, so
    /// every draw uses only the candidates and weights set just before it.
    /// </summary>
    internal class MelodyGenerationService : IMelodyGenerationService
    {
        public class Options
        {
            /// <summary>
            /// Lower bound of the pitch range. GetNotesOnRange counts upward from it, so it must
            /// not lie above NoteRangeEnd.
            /// </summary>
            public NoteOffsetWithOctave NoteRangeStart { get; set; }
            public NoteOffsetWithOctave NoteRangeEnd { get; set; }
            /// <summary>
            /// A bar holds BeatsPerBar * 4 sixteenth slots, so the default of 4 gives 16 slots.
            /// </summary>
            public int BeatsPerBar { get; set; } = 4;
            /// <summary>
            /// The scale passed to Generate is built on this note's pitch class. The melody also
            /// starts here when StartOnRoot is set.
            /// </summary>
            public NoteOffsetWithOctave RootNote { get; set; }
            public bool StartOnRoot { get; set; } = true;
            /// <summary>
            /// When set, every note after the first in a bar is placed two slots after the previous
            /// one, which gives eight evenly spaced notes in a 16-slot bar.
            /// </summary>
            public bool StraightEightsRhythm { get; set; }
            /// <summary>
            /// The number of null slots appended after the trimmed melody.
            /// </summary>
            public int SilenceTrailIn16th { get; set; }
        }

        public const int Resolution = 4;

        /// <summary>
        /// Per-note record built during generation. Only Note reaches the result, and the other
        /// fields feed the rows formatted in PrintTrack.
        /// </summary>
        private class TrackNote
        {
            public bool IsFirstOnTheBar { get; set; }
            public NoteOffset ChordRoot { get; set; }
            public string ChordName { get; set; }
            public NoteOffsetWithOctave Note { get; set; }
            /// <summary>
            /// Offset from the scale root; IntervalFromChordRoot is the same measure taken against
            /// the current chord's root at octave 0.
            /// </summary>
            public IntervalOffset IntervalFromRoot { get; set; }
            public IntervalOffset IntervalFromChordRoot { get; set; }
            /// <summary>
            /// Set when the chosen chord tone had no match within an octave of the current pitch
            /// and a random scale note was taken instead.
            /// </summary>
            public bool Random { get; set; }
            public IntervalOffset IntervalFromPreviousNote { get; set; }
            public bool Direction { get; set; }
            /// <summary>
            /// Set from the track index: 4 on multiples of 4, 8 on other even indices, 16 on odd
            /// ones.
            /// </summary>
            public int SubDivisionType { get; set; }

            public bool Bias { get; set; }
        }

        private readonly Random _random;
        /// <summary>
        /// Weighted picker over the (signed distance, offset from chord root) candidates for each
        /// step within a bar.
        /// </summary>
        private readonly RandomObjectGeneratorBasedOnProbability<(int Distance, IntervalOffset OffsetFromRoot)> _randomDistanceGenerator;

        /// <summary>
        /// Note lengths counted in sixteenth slots: 1 is a sixteenth, 2 an eighth, 4 a quarter.
        /// </summary>
        private List<int> _noteTypes = [1, 2, 4];
        private RandomObjectGeneratorBasedOnProbability<int> _noteTypeRandomGenerator;

        public MelodyGenerationService()
        {
            _random = Random.Shared;
            _randomDistanceGenerator = new RandomObjectGeneratorBasedOnProbability<(int Distance, IntervalOffset OffsetFromRoot)>();
            _noteTypeRandomGenerator = new RandomObjectGeneratorBasedOnProbability<int>();
        }

        public List<NoteOffsetWithOctave> Generate(
            IEnumerable<IntervalOffset> intervals,
            IEnumerable<ScaleInfoWithRoot> chords,
            int numberOfBars,
            int maxNumberOfNotes,
            Options options)
        {
            // With no chords given, a one-note chord named "Default" on the root's pitch class is
            // used, so the progression and chord-tone logic always have a chord to work with.
            if (!chords.Any())
            {
                chords = new List<ScaleInfoWithRoot>()
                {
                    new ScaleInfoWithRoot()
                    {
                        Root = options.RootNote.Note,
                        Scale = new ScaleInfo()
                        {
                            Name = "Default",
                            Intervals = new List<IntervalWithEnharmonic>() { new IntervalWithEnharmonic() { Interval = PureInterval.Unison } },
                            IntervalOffsets = [IntervalOffset.Unison]
                        }
                    }
                };
            }

            // Every scale pitch in the range, in ascending order; all later pitch choices are
            // indices into this list.
            var notesOnRange = GetNotesOnRange(options.NoteRangeStart, options.NoteRangeEnd, options.RootNote.Note.GetIntervalNotes(intervals));

            // A random 2, 3 or 4 chords, capped by how many were supplied; for example, 3 chords
            // supplied and a draw of 4 gives 3.
            var numberOfUniqueChords = Math.Min(_random.Next(3) + 2, chords.Count());

            var chordProgression = new List<ScaleInfoWithRoot>(1) { chords.ElementAt(0) };

            for (var i = 1; i < numberOfUniqueChords; i++)
            {
                // Picks uniformly among the chords not yet used. With 5 chords and 2 already
                // chosen, the index is drawn from 0 to 2 over the 3 remaining.
                var nextChord = chords.Where(x => !chordProgression.Any(c => c == x)).ElementAt(_random.Next(chords.Count() - chordProgression.Count));
                chordProgression.Add(nextChord);
            }

            chordProgression.Shuffle();

            var currentNote = options.RootNote;
            var prevNote = options.RootNote;

            // When bias is true, direction comes out true about 70% of the time, against 30% when
            // false. The bias flips after a random run of 5 to 10 in-bar steps.
            var bias = true;
            var biasIteration = 0;
            var biasMaxIter = _random.Next(6) + 5;

            var generatedTrackNotesNumber = 0;
            var outputTrack = new List<TrackNote>();

            for (int i = 0; i < numberOfBars; i++)
            {
                // The progression repeats across bars; with 3 chords, bars 0 to 5 use chords 0, 1,
                // 2, 0, 1, 2.
                var currentChord = chordProgression[i % chordProgression.Count];

                // Counted in sixteenths; noteIndexInBar counts the entries already written for
                // this bar against this total.
                var numberOfNotesInBar = options.BeatsPerBar * 4;

                var noteIndexInBar = 0;

                while (true)
                {
                    var currentTrackNote = new TrackNote()
                    {
                        IsFirstOnTheBar = noteIndexInBar == 0,
                        ChordRoot = currentChord.Root,
                        Bias = bias,
                    };

                    if (currentTrackNote.IsFirstOnTheBar)
                    {
                        // if it's the first note of the bar, then choose a chord note
                        if (i == 0)
                        {
                            // The first bar opens on the root or on a random range note, with no
                            // chord tone involved.
                            currentNote = options.StartOnRoot ? options.RootNote : notesOnRange[_random.Next(notesOnRange.Count)];
                        }
                        else
                        {
                            var notesX = currentChord.Root.GetIntervalNotes(currentChord.Scale.IntervalOffsets);

                            // Picks a chord tone whose pitch class differs from the current one,
                            // so the new bar does not simply repeat the last pitch class; a
                            // one-note chord keeps the current pitch class.
                            var chordNote = notesX.Count() > 1
                                ? notesX.Where(x => x != currentNote.Note).ElementAt(_random.Next(notesX.Count() - 1))
                                : currentNote.Note;

                            // Restricts the search to the scale notes within about an octave of
                            // the current pitch, so the chord tone lands near where the melody
                            // already is.
                            var indexNoteStart = GetMinIndexOfNoteOctaveApartFromNoteInRange(currentNote, notesOnRange);
                            var indexNoteEnd = GetMaxIndexOfNoteOctaveApartFromNoteInRange(currentNote, notesOnRange);

                            var notesInRangeOnOctave = notesOnRange.Skip(indexNoteStart).Take(indexNoteEnd - indexNoteStart + 1);

                            // Among the chord tone's occurrences in that window, the one with the
                            // fewest notes between it and the current pitch wins.
                            currentNote = notesInRangeOnOctave
                                .Where(x => x.Note == chordNote)
                                .OrderBy(x => x.NumberOfNotesToIncluded(currentNote))
                                .FirstOrDefault();

                            // Null means the chord tone is not a scale note in the window. A
                            // random window note is used instead and flagged on the record.
                            if (currentNote == null)
                            {
                                currentNote = notesInRangeOnOctave.ElementAt(_random.Next(notesInRangeOnOctave.Count()));
                                currentTrackNote.Random = true;
                            }
                        }
                    }
                    else
                    {
                        var indexNoteStart = GetMinIndexOfNoteOctaveApartFromNoteInRange(currentNote, notesOnRange);
                        var indexNoteEnd = GetMaxIndexOfNoteOctaveApartFromNoteInRange(currentNote, notesOnRange);

                        // Each candidate carries its signed distance from the current pitch and
                        // its pitch class relative to the chord root, reduced mod 12 into an
                        // IntervalOffset. The list is sorted by distance.
                        var distances = notesOnRange
                            .Skip(indexNoteStart)
                            .Take(indexNoteEnd - indexNoteStart + 1)
                            .Select(x => (Distance: currentNote.GetDistanceToWithDirection(x), OffsetFromRoot: (IntervalOffset)(x.NumberOfNotesToIncluded(new NoteOffsetWithOctave() { Note = currentChord.Root }) - 1).MathModulo(12)))
                            .OrderBy(x => x.Distance)
                            .ToList();

                        var direction = _random.NextDouble() > (bias ? 0.3 : 0.7);

                        // The bias run counter advances only on in-bar steps. When it reaches its
                        // random limit it resets, the bias flips and a new limit of 5 to 10 is
                        // drawn.
                        biasIteration++;
                        if (biasIteration == biasMaxIter)
                        {
                            biasIteration = 0;
                            bias = !bias;
                            biasMaxIter = _random.Next(6) + 5;
                        }

                        // If the chosen side has no candidates the direction is reversed, so the
                        // filter below does not leave the list empty for that reason.
                        if (!distances.Any(x => direction ? x.Distance >= 0 : x.Distance < 0))
                        {
                            direction = !direction;
                        }

                        distances = distances
                            .Where(x => direction ? x.Distance >= 0 : x.Distance < 0)
                            .ToList();

                        // Weight = step-size weight × chord-degree weight ÷ number of candidates
                        // at that same distance. For example, a 2-semitone step to the chord's
                        // third gives 0.3 × 13/145 ≈ 0.027 when no other candidate shares that
                        // distance.
                        var distanceProbabilities = distances.Select(x => GetSemitonesProbabilityInMelody(Math.Abs(x.Distance)) *
                            GetProbabilityInMelody(x.OffsetFromRoot) / distances.Count(d => d.Distance == x.Distance)).ToList();

                        _randomDistanceGenerator.Initialize(distances, distanceProbabilities);

                        var distanceOffset = _randomDistanceGenerator.GetRandom();

                        currentNote = currentNote.GetNoteOffsetWithOctaveAtDistance(distanceOffset.Distance);

                        // On landing on the previous pitch, one more draw is made from the same
                        // weighted set and applied from the note just reached. The result is not
                        // checked again.
                        if (currentNote.Note == prevNote.Note && currentNote.Octave == prevNote.Octave)
                        {
                            distanceOffset = _randomDistanceGenerator.GetRandom();

                            currentNote = currentNote.GetNoteOffsetWithOctaveAtDistance(distanceOffset.Distance);
                        }
                    }

                    // Semitone count from the previous note to this one. It feeds the interval
                    // label and the test below that favours longer notes after a leap wider than
                    // 2.
                    var distanceFromPrevToCurrent = prevNote.NumberOfNotesToIncluded(currentNote) - 1;

                    currentTrackNote.IntervalFromPreviousNote = (IntervalOffset)distanceFromPrevToCurrent.MathModulo(12);

                    currentTrackNote.Direction = currentNote.HigherThan(prevNote);

                    currentTrackNote.Note = new NoteOffsetWithOctave()
                    {
                        Note = currentNote.Note,
                        Octave = currentNote.Octave
                    };

                    currentTrackNote.IntervalFromRoot = currentTrackNote.Note.GetOffsetFromRoot(options.RootNote);

                    currentTrackNote.IntervalFromChordRoot = currentTrackNote.Note.GetOffsetFromRoot(new NoteOffsetWithOctave() { Note = currentChord.Root, Octave = 0 });

                    currentTrackNote.ChordName = currentChord.Scale.Name;

                    var trackLength = outputTrack.Count;

                    // Based on the whole track length including null slots: with 6 entries already
                    // written, this note is marked 8.
                    currentTrackNote.SubDivisionType = trackLength % 4 == 0 ? 4 : (trackLength % 2 == 0 ? 8 : 16);

                    // Within 3 notes of the range bottom the bias is forced upward, and near the
                    // top downward. The run counter is reset so the forced bias lasts a full run.
                    if (currentNote.NumberOfNotesToIncluded(notesOnRange[0]) < 3)
                    {
                        bias = true;
                        biasIteration = 0;
                    }
                    else if (currentNote.NumberOfNotesToIncluded(notesOnRange[notesOnRange.Count - 1]) < 3)
                    {
                        bias = false;
                        biasIteration = 0;
                    }

                    // START ADDING NOTE TYPE
                    if (noteIndexInBar == 0)
                    {
                        // The bar's first note is written with no rhythm of its own. Its length is
                        // set by the null slots that the next note's bpm places before that note.
                        outputTrack.Add(currentTrackNote);

                        prevNote = currentNote;
                        noteIndexInBar++;
                        generatedTrackNotesNumber++;

                        if (maxNumberOfNotes != 0 && generatedTrackNotesNumber == maxNumberOfNotes)
                        {
                            break;
                        }

                        continue;
                    }

                    // Length in sixteenth slots of the previous note. The bpm - 1 nulls written
                    // below extend that note, and then the current note follows.
                    int bpm;

                    if (options.StraightEightsRhythm)
                    {
                        // 8th every time
                        bpm = 2;
                    }
                    else
                    {
                        // Despite its name, isNote false means the previous note must last at
                        // least an eighth: GetRandomNoteType then weighs 1 at 0, 2 at 0.9 and 4 at
                        // 0.1.
                        var isNote = true;

                        // last 3 tracks notes are not null
                        if (outputTrack.Count >= 3 &&
                            outputTrack[^1] != null &&
                            outputTrack[^2] != null &&
                            outputTrack[^3] != null)
                        {
                            isNote = false;
                        }

                        if (distanceFromPrevToCurrent > 2)
                        {
                            isNote = false;
                        }

                        // A run of two notes right before the bar's last slot also asks for a
                        // longer value.
                        if (outputTrack.Count >= 2 &&
                            outputTrack[^1] != null &&
                            outputTrack[^2] != null && 
                            (numberOfNotesInBar - noteIndexInBar == 1))
                        {
                            isNote = false;
                        }

                        // A change of direction against the last note's Direction asks for a
                        // longer value, unless the current pitch returns exactly to the note
                        // before last.
                        if (outputTrack.Count >= 2 &&
                            outputTrack[^1] != null &&
                            outputTrack[^2] != null &&
                            outputTrack[^1].Note.GetDistanceToWithDirection(currentTrackNote.Note) >= 0 != outputTrack[^1].Direction)
                        {
                            var pppprev = outputTrack[^2].Note;

                            if (pppprev.Note != currentTrackNote.Note.Note ||
                                 pppprev.Octave != currentTrackNote.Note.Octave)
                            {
                                isNote = false;
                            }
                        }

                        bpm = GetRandomNoteType(!isNote);

                        // On even slot positions a length above 1 is nudged. For example, at
                        // noteIndexInBar 2 with bpm 2, it becomes 1 or 3 when isNote is true, and
                        // 3 when it is false.
                        if (noteIndexInBar % 2 == 0 && bpm > 1)
                        {
                            if (isNote || bpm > 2)
                            {
                                bpm += _random.Next(2) == 1 ? 1 : -1;
                            }
                            else
                            {
                                bpm += 1;
                            }
                        }
                    }

                    var end = false;

                    // If the length would reach or pass the bar's end, the remaining slots are
                    // filled with nulls and the drafted note is dropped. For example, at index 14
                    // of 16 with bpm 2, bpm becomes 3, two nulls fill slots 14 and 15, and the bar
                    // ends.
                    if (noteIndexInBar + bpm >= numberOfNotesInBar)
                    {
                        bpm = numberOfNotesInBar - noteIndexInBar + 1;

                        end = true;
                    }

                    for (var j = 0; j < bpm - 1; j++)
                    {
                        outputTrack.Add(null);
                    }

                    noteIndexInBar += bpm;

                    if (end)
                    {
                        break;
                    }

                    outputTrack.Add(currentTrackNote);

                    prevNote = currentNote;
                    generatedTrackNotesNumber++;

                    if (maxNumberOfNotes != 0 && generatedTrackNotesNumber == maxNumberOfNotes)
                    {
                        break;
                    }
                }
                // END ADDING NOTE TYPE

                if (generatedTrackNotesNumber == maxNumberOfNotes)
                {
                    break;
                }
            }

            // Cuts the track right after the maxNumberOfNotes-th non-null entry. With a cap of 3
            // and entries [A, null, B, null, null, C, null], 6 entries are kept, ending at C.
            var lastNotIndex = outputTrack.Count;

            if (maxNumberOfNotes != 0)
            {
                var idx = 0;

                for (var i = 0; i < outputTrack.Count; i++)
                {
                    if (outputTrack[i] != null)
                    {
                        idx++;
                    }

                    if (idx == maxNumberOfNotes)
                    {
                        lastNotIndex = i + 1;
                        break;
                    }
                }
            }

            // Null slots stay null in the result, so positions stay aligned to the sixteenth grid.
            var result = outputTrack.Select(x => x?.Note).Take(lastNotIndex).ToList();

            if (options.SilenceTrailIn16th > 0)
            {
                for (var i = 0; i < options.SilenceTrailIn16th; i++)
                {
                    result.Add(null);
                }
            }

            return result;
        }

        /// <summary>
        /// Builds one fixed-width text row per non-null slot with columns for the slot's beat
        /// weight, pitch, chord, intervals, random flag, signed step, a range gauge from
        /// NoteOnScale and the bias.
        /// </summary>
        private void PrintTrack(List<TrackNote> track, Options options)
        {
            for (var i = 0; i < track.Count; i++)
            {
                var note = track[i];

                // Bar starts get 1, beat starts get 4, other even slots get 8 and odd slots get
                // 16; for 4 beats per bar, slot 20 gives 4.
                var subdiv = i % (4 * options.BeatsPerBar) == 0 ? 1 : (i % 4 == 0 ? 4 : (i % 2 == 0 ? 8 : 16));
                var subdivStr = BeatSubdivString(subdiv).FillLengthWithCharacter(10);

                if (note != null)
                {
                    var info = $"{subdivStr + (note.Note.Note.Serialize() + note.Note.Octave).FillLengthWithCharacter(3)}|{note.ChordRoot.Serialize().FillLengthWithCharacter(2)}|{note.ChordName.FillLengthWithCharacter(20)}|{note.IntervalFromRoot.Serialize().FillLengthWithCharacter(2, prepend: true)}|{note.IntervalFromChordRoot.Serialize().FillLengthWithCharacter(2, prepend: true)}|{note.Random.ToString().FillLengthWithCharacter(5)}|{(note.Direction ? "+" : "-") + note.IntervalFromPreviousNote.Serialize().FillLengthWithCharacter(2, prepend: true)}".FillLengthWithCharacter(55);
                    var rangeStr = NoteOnScale(options.NoteRangeStart, options.NoteRangeEnd, note.Note);
                    var br = $" {note.Bias}";
                    var line = info + rangeStr + br;
                }
            }
        }

        /// <summary>
        /// Longer markers stand for stronger grid positions; any other value throws
        /// NotSupportedException.
        /// </summary>
        private string BeatSubdivString(int subdiv)
        {
            var result = subdiv switch
            {
                1 => "==========",
                4 => "========",
                8 => "======",
                16 => "====",
                _ => throw new NotSupportedException("Such subdiv isn't supported"),
            };

            return result;
        }

        /// <summary>
        /// Draws the range as a run of '=' with an 'O' where the note falls. For example, a note 3
        /// notes above scaleStart gives "===O" padded with '=' to the range's length.
        /// </summary>
        private string NoteOnScale(NoteOffsetWithOctave scaleStart, NoteOffsetWithOctave scaleEnd, NoteOffsetWithOctave note)
        {
            var total = scaleStart.NumberOfNotesToIncluded(scaleEnd);
            var before = scaleStart.NumberOfNotesToIncluded(note) - 1;
            var beforeStr = string.Empty.FillLengthWithCharacter(before, '=');
            var noteStr = "O";

            var result = $"{beforeStr + noteStr}".FillLengthWithCharacter(total, '=');

            return result;
        }

        /// <summary>
        /// Walks down from the note's index and stops at the first entry at or below the pitch an
        /// octave lower, or at index 0. If the note is not in the list, FindIndex gives -1, the
        /// loop does not run and -1 is returned.
        /// </summary>
        private int GetMinIndexOfNoteOctaveApartFromNoteInRange(NoteOffsetWithOctave note, List<NoteOffsetWithOctave> notesRange)
        {
            // index of our note in collection
            var indexNote = notesRange.FindIndex(x => x.Note == note.Note && x.Octave == note.Octave);

            // note that is one octave below our note
            var upIndex = note.GetNoteOffsetWithOctaveAtDistance(-12);

            // we move up index (decrements) until we not reach the beginning of notes array or find the index that delta with our more than octave
            for (; indexNote > 0; indexNote--)
            {
                if (notesRange[indexNote].LowerThan(upIndex) || notesRange[indexNote].EqualTo(upIndex))
                {
                    break;
                }
            }

            return indexNote;
        }

        /// <summary>
        /// Mirror of the method above: walks up to the first entry at or above the pitch an octave
        /// higher, or to the last index. Together the two give the inclusive window used for steps
        /// and chord tones.
        /// </summary>
        private int GetMaxIndexOfNoteOctaveApartFromNoteInRange(NoteOffsetWithOctave note, List<NoteOffsetWithOctave> notesRange)
        {
            // index of our note in collection
            var indexNote = notesRange.FindIndex(x => x.Note == note.Note && x.Octave == note.Octave);

            // note that is one octave above our note
            var upIndex = note.GetNoteOffsetWithOctaveAtDistance(12);

            // we move up index (increments) until we not reach the end of notes array or find the index that delta with our more than octave
            for (; indexNote < notesRange.Count - 1; indexNote++)
            {
                if (notesRange[indexNote].HigherThan(upIndex) || notesRange[indexNote].EqualTo(upIndex))
                {
                    break;
                }
            }

            return indexNote;
        }

        /// <summary>
        /// Weights by absolute step size in semitones, peaking at a whole tone. It covers 0 through
        /// 12 to match the one-octave window, and any larger value throws.
        /// </summary>
        private double GetSemitonesProbabilityInMelody(int distance)
        {
            var result = distance switch
            {
                0 => 0.08,
                1 => 0.15,
                2 => 0.3,
                3 => 0.12,
                4 => 0.11,
                5 => 0.1,
                6 => 0.02,
                7 => 0.04,
                8 => 0.02,
                9 => 0.02,
                10 => 0.01,
                11 => 0.01,
                12 => 0.02,
                _ => throw new NotSupportedException("No info for such distance")
            };

            return result;
        }

        /// <summary>
        /// Raw weights of 1 to 3 are shifted by 10 before dividing by 145. This keeps the
        /// chord-degree effect mild: a unison gets 13/145 ≈ 0.090 against 11/145 ≈ 0.076 for a flat
        /// second.
        /// </summary>
        private double GetProbabilityInMelody(IntervalOffset offsetFromRoot)
        {
            var result = offsetFromRoot switch
            {
                IntervalOffset.Unison => 3,
                IntervalOffset.FlatSecond => 1,
                IntervalOffset.Second => 1,
                IntervalOffset.FlatThird => 2,
                IntervalOffset.Third => 3,
                IntervalOffset.PerfectFourth => 3,
                IntervalOffset.Tritone => 1,
                IntervalOffset.PerfectFifth => 3,
                IntervalOffset.FlatSixth => 3,
                IntervalOffset.Sixth => 2,
                IntervalOffset.FlatSeventh => 1,
                IntervalOffset.Seventh => 1,
                _ => throw new NotSupportedException("No info for such distance")
            };

            return (result + 10) / 145d;
        }

        private double GetProbablityOfNoteTypeInMelody(int noteType)
        {
            var result = noteType switch
            {
                1 => 0.10,
                2 => 0.3,
                4 => 0.5,
                8 => 0.07,
                16 => 0.03,
                _ => throw new NotSupportedException("No info for such type")
            };

            return result;
        }

        /// <summary>
        /// The weights GetRandomNoteType uses. With skip16th set, a sixteenth gets weight 0, so the
        /// drawn length is at least an eighth.
        /// </summary>
        private double GetProbablityOfNoteTypeInMelody(int noteType, bool skip16th = false)
        {
            var result = noteType switch
            {
                1 => skip16th ? 0 : 0.3,
                2 => skip16th ? 0.9 : 0.5,
                4 => skip16th ? 0.1 : 0.10,
                8 => 0.07,
                16 => 0.03,
                _ => throw new NotSupportedException("No info for such type")
            };

            return result;
        }

        private double GetProbablityOfRestsInMelody(int restType)
        {
            var result = restType switch
            {
                1 => 0.10,
                2 => 0.25,
                4 => 0.5,
                8 => 0.10,
                16 => 0.05,
                _ => throw new NotSupportedException("No info for such type")
            };

            return result;
        }

        private double GetProbablityOfNoteTypeOrRestInMelody(int type, bool isNote)
        {
            var result = type switch
            {
                1 => isNote ? 0.05 : 0.01,
                2 => isNote ? 0.25 : 0.03,
                4 => isNote ? 0.4 : 0.1,
                8 => isNote ? 0.1 : 0.007,
                16 => isNote ? 0.05 : 0.003,
                _ => throw new NotSupportedException("No info for such type")
            };

            return result;
        }

        private int GetRandomNoteType(bool skip16th = false)
        {
            // Only the lengths in _noteTypes (1, 2 and 4) are offered, so only those entries of
            // the table are read here.
            _noteTypeRandomGenerator.Initialize(_noteTypes, _noteTypes.Select(x => GetProbablityOfNoteTypeInMelody(x, skip16th)).ToList());

            return _noteTypeRandomGenerator.GetRandom();
        }

        /// <summary>
        /// Steps upward one semitone at a time from startNote, adding each pitch whose class is in
        /// noteOffsets. The octave goes up each time the step wraps to C.
        /// </summary>
        private List<NoteOffsetWithOctave> GetNotesOnRange(
            NoteOffsetWithOctave startNote,
            NoteOffsetWithOctave endNote,
            IEnumerable<NoteOffset> noteOffsets)
        {
            var notesOnRange = new List<NoteOffsetWithOctave>();

            var note = startNote.Note;

            var octave = startNote.Octave;

            while (true)
            {
                // For example, from A3 to D4 with the C major pitch classes, the walk gives A3,
                // B3, C4, D4.
                if (noteOffsets.Contains(note))
                {
                    notesOnRange.Add(new NoteOffsetWithOctave()
                    {
                        Note = note,
                        Octave = octave,
                    });
                }

                // The loop ends only on an exact match with endNote, reached after the pitch has
                // been added when it is in the scale. So endNote must be at or above startNote for
                // the walk to stop.
                if (note == endNote.Note && octave == endNote.Octave)
                {
                    break;
                }

                note = (NoteOffset)(((int)note + 1) % 12);

                if (note == NoteOffset.C)
                {
                    octave++;
                }
            }

            return notesOnRange;
        }
    }
}
