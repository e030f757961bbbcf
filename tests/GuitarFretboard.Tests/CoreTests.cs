/*
 * Builds notes and intervals from text and offsets and checks how they are named, then reads the
 * seeded scales and tunings back through a started TestApp. Two tests start the app and take their
 * services from its container; the other two use only the extension methods and need no app.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;

namespace GuitarFretboard.Tests;

/// <summary>The music rules every job rests on, and the seed read back from SQLite, through the started app.</summary>
public class CoreTests
{
    [Fact]
    public async Task Fretboard_notes_of_a_tuning_come_from_the_seeded_tuning()
    {
        var app = await TestApp.StartAsync();
        var tuning = await app.Services.GetRequiredService<ITuningService>().GetTuningBySystemName("E STANDARD");

        // The outer list holds one row per string, six for this tuning, and each row is indexed by
        // fret, so 12 frets give positions 0 to 12.
        var notes = app.Services.GetRequiredService<IFretboardService>().GenerateFretboardNotes<FretboardNoteWithInterval>(12, tuning.StringNotes);
        // Sets each note's Interval against the key C, so F on any string is marked as a perfect
        // fourth.
        app.Services.GetRequiredService<IFretboardService>().ApplyInvervals(notes, NoteOffset.C);

        // String 0 is the high E; fret 1 of the high E is F, the fourth of C; fret 3 of the low E is G.
        Assert.Equal(6, notes.Count);
        Assert.Equal(NoteOffset.F, notes[0][1].Note);
        Assert.Equal(IntervalOffset.PerfectFourth, notes[0][1].Interval);
        // The low E row is index 5, and three frets up from it gives G in octave 2.
        Assert.Equal((NoteOffset.G, 2), (notes[5][3].Note, notes[5][3].Octave));
    }

    [Fact]
    public void A_scales_notes_in_a_key_are_spelled_with_one_letter_each()
    {
        var key = "Eb".ToNoteWithEnharmonic();
        // This is the natural minor formula; spelled from E♭, the b3 and b6 land on G♭ and C♭
        // rather than F♯ and B, so each letter appears once.
        var notes = key.GetNotesForIntervals("1 2 b3 4 5 b6 b7".DeserializeIntervalsWithEnharmonics());

        Assert.Equal("E♭ F G♭ A♭ B♭ C♭ D♭", string.Join(" ", notes.Select(x => NotesType.English.GetNameForNote(x))));
        // A note's name with its equivalents lists the plain spelling first, then the one on the
        // other letter.
        Assert.Equal("F / E♯", NotesType.English.GetNameForNoteWithEnharmonicEquivalents("F".ToNoteWithEnharmonic()));
    }

    [Fact]
    public void Intervals_are_named_in_each_naming()
    {
        var minorThird = "b3".ToIntervalWithEnharmonic();

        Assert.Equal("♭3", IntervalsType.Numbers.GetNameForInterval(minorThird));
        Assert.Equal("m3", IntervalsType.English.GetNameForInterval(minorThird));
        // A doubly flat unison has no English interval name, so asking for one throws instead of
        // returning text.
        Assert.Throws<NotSupportedException>(() => IntervalsType.English.GetNameForInterval("bb1".ToIntervalWithEnharmonic()));
    }

    [Fact]
    public async Task Seeded_scales_and_tunings_are_read_back_from_the_database()
    {
        var app = await TestApp.StartAsync();

        var categories = await app.Services.GetRequiredService<IScaleService>().GetScaleCategoriesWithScales();
        // Single also proves that only one seeded scale carries the IONIAN system name.
        var ionian = categories.SelectMany(x => x.Scales).Single(x => x.SystemName == "IONIAN");
        var tunings = (await app.Services.GetRequiredService<ITuningService>().GetTuningCategoriesWithScales()).SelectMany(x => x.Tunings).ToList();

        Assert.Contains(categories, x => x.SystemName == "CUSTOM");
        // Ionian is read back as the seven major-scale offsets in rising order.
        Assert.Equal([IntervalOffset.Unison, IntervalOffset.Second, IntervalOffset.Third, IntervalOffset.PerfectFourth, IntervalOffset.PerfectFifth, IntervalOffset.Sixth, IntervalOffset.Seventh], ionian.IntervalOffsets);
        // Counts tunings across every category after flattening, not the categories themselves.
        Assert.Equal(66, tunings.Count);
        Assert.Contains(tunings, x => x.SystemName == "UKULELE D STANDARD" && x.IsPro);
    }
}
