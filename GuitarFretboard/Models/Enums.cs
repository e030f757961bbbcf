/*
 * Shared enumerations for instruments, note and interval naming, trainer games, the metronome,
 * menus, dialogs, purchases and focus tools. The System.ComponentModel import supplies the
 * Description attribute, which pairs a member with readable label text. Every enum here numbers
 * its members implicitly from zero, so a member's number is its position, and inserting or
 * reordering members shifts every later value.
 */
using System.ComponentModel;

namespace GuitarFretboard.Models;

public enum Instrument
{
    Guitar,
    Bass
}

/// <summary>
/// IntervalsType and IntervalEquivalentType list the same naming systems but do not share numbers:
/// Numbers is 0 here and IntervalsNumbers is 1 there, and Semitones is 5 here but 7 there, so one
/// cannot be cast directly to the other.
/// </summary>
public enum IntervalsType
{
    [Description("Numbers")]
    Numbers,
    [Description("English")]
    English,
    [Description("Solfege Movable Do")]
    SolfegeMovableDo,
    [Description("Solfege Movable Do (La-based)")]
    SolfegeMovableLa,
    [Description("Symbols")]
    Symbols,
    [Description("Semitones (distance)")]
    Semitones
}

public enum IntervalEquivalentType
{
    [Description("None")]
    None,
    [Description("Intervals: Numbers")]
    IntervalsNumbers,
    [Description("Intervals: English")]
    IntervalsEnglish,
    [Description("Intervals: Solfege Movable Do")]
    IntervalsSolfegeMovableDo,
    [Description("Intervals: Solfege Movable Do (La-based)")]
    IntervalsSolfegeMovableLa,
    /// <summary>
    /// The member name IntervaslSymbols is used exactly as spelled; its label reads Intervals:
    /// Symbols.
    /// </summary>
    [Description("Intervals: Symbols")]
    IntervaslSymbols,
    [Description("Notes")]
    Notes,
    [Description("Intervals: Semitones (distance)")]
    Semitones
}

public enum NotesType
{
    [Description("English")]
    English,
    [Description("Solfege Fixed Do")]
    SolfegeFixedDo,
    [Description("Solfege Fixed Do (Romance)")]
    SolfegeFixedDoRomance,
    [Description("German")]
    German,
    [Description("Solfege Fixed Do (Cyrillic)")]
    SolfegeFixedDoCyrillic
}

public enum MelodyTrainerAdditionalLabelType
{
    None,
    Opposite,
    EnharmonicEquivalents
}

internal enum MenuAction
{
    Tuning,
    ScalePalette,
    FretboardStyle,
    Settings,
    ReportBug,
    RequestFeature,
    RateApp,
    Trainer
}

public enum NoteMarkerType
{
    Note,
    Interval,
    NoteAndInterval,
    NoText
}

/// <summary>
/// Members run in semitone order from C, so each value is its distance in semitones above C: C is
/// 0, E is 4 and B is 11, twelve values in all.
/// </summary>
public enum NoteOffset
{
    C,
    CSharp,
    D,
    DSharp,
    E,
    F,
    FSharp,
    G,
    GSharp,
    A,
    ASharp,
    B
}

/// <summary>
/// Holds only the seven natural letter names, so its numbers are letter steps, not semitones: E is
/// 2 here but 4 in NoteOffset.
/// </summary>
public enum PureNote
{
    C,
    D,
    E,
    F,
    G,
    A,
    B
}

/// <summary>
/// Values are semitone distances from the root, on the same twelve-step scale as NoteOffset:
/// Tritone is 6 and PerfectFifth is 7.
/// </summary>
public enum IntervalOffset
{
    Unison,
    FlatSecond,
    Second,
    FlatThird,
    Third,
    PerfectFourth,
    Tritone,
    PerfectFifth,
    FlatSixth,
    Sixth,
    FlatSeventh,
    Seventh
}

public enum ScaleSearchType
{
    [Description("By name")]
    Name,
    [Description("By intervals")]
    Intervals,
    [Description("By intervals (exact)")]
    IntervalsExact,
    [Description("By notes")]
    Notes
}

public enum TrainerGameType
{
    IdentifyNote,
    FindNote,
    FindNoteOnFret,
    FindNoteOnString,
    FindAllNotes,
    FindAllNotesGuidedByString,
    FindAllNotesGuidedByFret,
    FindAllNotesStartGuidedByString,
    FindAllNotesStartGuidedByFret,
    IdentifyInterval,
    FindInterval,
    FindIntervalOnFret,
    FindIntervalOnString,
    IdentifyNoteEarTraining,
    IdentifyIntervalEarTraining,
    IdentifyIntervalWithFixedRootEarTraining,
    MelodyIntervalRelativeToPreviousNote,
    MelodyIntervalRelativeToRoot,
    MelodyNotes,
    MelodyDirectionWithInterval,
    ScaleNotes,
    ScaleIntervals
}

public enum Theme
{
    Light,
    Dark
}

/// <summary>
/// Values count degree names, not semitones. Ninth (7) comes right after Seventh (6), so there is
/// no octave member. Forth is used exactly as spelled.
/// </summary>
public enum PureInterval
{
    Unison,
    Second,
    Third,
    Forth,
    Fifth,
    Sixth,
    Seventh,
    Ninth,
    Eleventh,
    Thirteenth
}

public enum ProType
{
    Forever,
    Subscription
}

public enum MetronomeBeatSubdivisionType
{
    [Description("Quarter notes (no subdivision)")]
    Single,
    [Description("8th notes (in half)")]
    Double,
    [Description("Triplets")]
    Triple,
    [Description("16th notes (in 4 parts)")]
    Quadruple,
    [Description("Slow 8th notes swing")]
    Swing
}

/// <summary>
/// The Description text, not the member name, holds each sound's readable label, and the two differ
/// for every member.
/// </summary>
public enum MetronomeBeepSoundType
{
    [Description("Dark Beep")]
    LogicProMarimba,
    [Description("Beep")]
    Ableton,
    [Description("Squeaky Beep")]
    Cubase,
    [Description("Mechanical")]
    FLStudio,
    [Description("Drum stick")]
    DrumStick,
    [Description("Pop")]
    Pop
}

public enum FretboardSnapshotType
{
    Whole,
    Visible,
    FretsRange
}

public enum MetronomeBeatAccentType
{
    Silence,
    Up,
    Down
}

/// <summary>
/// Two accept outcomes and a decline. This is the result type of
/// IDialogsService.ShowConfirmationWithTwoOptions, which has accept1 and accept2 buttons.
/// </summary>
internal enum ConfirmationResult
{
    Accept1,
    Accept2,
    Decline
}

public enum FocusKeyChangeAction
{
    None,
    AlwaysTranspose,
    NeverTranspose,
    AlwaysAsk
}

public enum FocusSelectionTool
{
    Note,
    Fret,
    String
}

public enum PurchaseFlowResult
{
    None,
    Cancelled,
    Purchased,
    Subscribed,
    PendingPurchase,
    PurchaseCancelled
}

public enum RomanNumeralsChordProgressionType
{
    MajorTonicChord,
    MinorTonicChord,
    Major,
    Minor,
    Dorian,
    Phrygian,
    Lydian,
    Mixolydian,
    Locrian
}
