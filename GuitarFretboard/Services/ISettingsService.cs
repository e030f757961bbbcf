/*
 * Declares the app's preferences as read-write properties covering fretboard display, chord
 * highlighting, trainers, metronome, scale search, pattern selection and migration flags. Values
 * that vary by key use get/set method pairs instead: note-color overrides keyed by a chord system
 * name string, and zoom keyed by number of strings, with separate trainer zoom methods.
 * Collections are exposed as sequences. The few getter-only members are default strings sitting
 * beside typed collections.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Services
{
    public interface ISettingsService
    {
        Theme Theme { get; set; }

        /// <summary>
        /// Plain int with no range enforced by the interface; fret settings such as
        /// SnapshotFromFret, TrainerEndFret or HalfStringFret are separate ints, so keeping them
        /// within this count is left to callers.
        /// </summary>
        int NumberOfFrets { get; set; }

        /// <summary>
        /// Note type without octave, while trainer notes such as TrainerKeyNote use the type that
        /// carries an octave.
        /// </summary>
        NoteWithEnharmonic Key { get; set; }

        NoteMarkerType NoteMarkerType { get; set; }

        bool IsGhostNotesVisible { get; set; }

        bool IsEditingLocked { get; set; }

        /// <summary>
        /// Selections are stored as int ids rather than objects, so they can be resolved through
        /// the matching service, for example IScaleService.GetScale(id) or
        /// ITuningService.GetTuning(id).
        /// </summary>
        int SelectedScaleId { get; set; }

        int SelectedTuningId { get; set; }

        int SelectedScalePaletteId { get; set; }

        int SelectedFretboardPaletteId { get; set; }

        int HighlightedChordId { get; set; }

        /// <summary>
        /// Sequence-typed setting; with no per-item add or remove here, changing it means assigning
        /// a whole new sequence.
        /// </summary>
        IEnumerable<IntervalOffset> SelectedIntervals { get; set; }

        IntervalOffset HighlightedChordStatingParentInterval { get; set; }

        IEnumerable<IntervalOffset> HighlightedIntervals { get; set; }

        /// <summary>
        /// Uses the Microsoft.Maui.Graphics Color type, as do the other color settings below.
        /// </summary>
        Color HighlightedIntervalsColor { get; set; }

        IEnumerable<FretboardLocation> FocusedFretLocations { get; set; }

        bool KeepScreenOn { get; set; }

        bool NoteMarkerCircle { get; set; }

        bool IsPro { get; set; }

        ProType ProType { get; set; }

        /// <summary>
        /// DateTime values whose kind, local or UTC, the interface does not fix, so writers and
        /// readers must use the same kind.
        /// </summary>
        DateTime NextIsProCheckDate { get; set; }

        DateTime LastIsProCheckDate { get; set; }

        DateTime LastAdShowedDate { get; set; }

        bool IsLefty { get; set; }

        bool IsHighlightChordNote { get; set; }

        bool IsChordhighlightBadgeBorderEnabled { get; set; }

        MarkerBadgeBackgroundType ChordHighlightNoteBadgeShape { get; set; }

        MarkerBadgeHorizontalPosition ChordHighlightBadgeHorizontalPosition { get; set; }

        MarkerBadgeVerticalPosition ChordHighlightBadgeVerticalPosition { get; set; }

        /// <summary>
        /// Each custom-color flag sits beside a Color property of matching name; they are
        /// independent properties, so a color can hold a value while its flag is false.
        /// </summary>
        bool IsCustomChordNoteHighlightColor { get; set; }

        Color CustomChordNoteHighlightColor { get; set; }

        bool IsCustomChordHighlightBadgeBorderColor { get; set; }

        Color CustomChordHighlightBadgeBorderColor { get; set; }

        bool IsCustomChordHighlightBadgeBackgroundColor { get; set; }

        Color CustomChordHighlightBadgeBackgroundColor { get; set; }

        bool IsCustomChordHighlightBadgeTextColor { get; set; }

        Color CustomChordHighlightBadgeTextColor { get; set; }

        bool IsNoteSoundEnabled { get; set; }

        bool IsTrainerSoundEnabled { get; set; }

        bool ShowTuningOctaves { get; set; }

        bool IsZoomEnabled { get; set; }

        bool IsPlayBySwipeEnabled { get; set; }

        FocusSelectionTool FocusSelectionTool { get; set; }

        int LastFocusSelectionId { get; set; }

        int SnapshotHeightResolution { get; set; }

        FretboardSnapshotType SnapshotType { get; set; }

        int SnapshotFromFret { get; set; }

        int SnapshotToFret { get; set; }

        bool SnapshotAddTitle { get; set; }

        /// <summary>
        /// One-dot and two-dot frets are separate int sequences, so nothing at this level stops a
        /// fret from appearing in both.
        /// </summary>
        IEnumerable<int> OneDotFrets { get; set; }

        IEnumerable<int> TwoDotFrets { get; set; }

        TrainerGameType SelectedTrainerGameType { get; set; }

        bool NextQuestionOnlyOnCorrectAnswer { get; set; }

        bool IsTrainerAnswerTimeoutEnabled { get; set; }

        int TrainerAnswerTimeout { get; set; }
        IEnumerable<NoteWithEnharmonic> TrainerSelectedNoteOptions { get; set; }

        /// <summary>
        /// Getter-only default kept as a string, while TrainerSelectedNoteOptions is a typed
        /// settable sequence.
        /// </summary>
        string TrainerDefaultSelectedNoteOptions { get; }

        IEnumerable<IntervalWithEnharmonic> TrainerSelectedIntervalsOptions { get; set; }

        string TrainerDefaultSelectedIntervalsOptions { get; }

        int TrainerStartFret { get; set; }

        int TrainerEndFret { get; set; }

        int TrainerStartString { get; set; }

        int TrainerEndString { get; set; }

        /// <summary>
        /// Range ends are separate properties, so a start above the end is not excluded by the
        /// types.
        /// </summary>
        NoteWithEnharmonicAndOctave TrainerNoteRangeStart { get; set; }

        NoteWithEnharmonicAndOctave TrainerNoteRangeEnd { get; set; }

        int TrainerMaxAnswerOptions { get; set; }

        bool TrainerShowWrongAnswerOnTheFretboard { get; set; }

        bool IsEarTrainerQuestionReplayEnabled { get; set; }

        /// <summary>
        /// Ascending and descending are two independent flags, so both, one or neither can be set.
        /// </summary>
        bool IsTrainerIntervalAscending { get; set; }

        bool IsTrainerIntervalDescending { get; set; }

        NoteWithEnharmonicAndOctave TrainerKeyNote { get; set; }

        bool IsIntervalAscendingFromRoot { get; set; }

        bool IsIntervalDescendingFromRoot { get; set; }

        NotesType NotesType { get; set; }

        IntervalsType IntervalsType { get; set; }

        /// <summary>
        /// Float scale factors with no bounds stated at the interface.
        /// </summary>
        float MarkerSizeScale { get; set; }

        float FretInlayRadius { get; set; }

        InlaysType InlaysType { get; set; }

        bool IsAllStringsSameGauge { get; set; }

        FocusKeyChangeAction FocusKeyChangeAction { get; set; }

        int EditFretboardPalettePreviewNumberOfStrings { get; set; }

        /// <summary>
        /// Current and last pattern selections are each an id plus a location offset index in
        /// separate ints; the two of a pair need writing together to stay consistent.
        /// </summary>
        int SelectedFretboardPatternId { get; set; }

        int SelectedFretboardPatternLocationOffsetIndex { get; set; }

        int LastSelectedFretboardPatternId { get; set; }

        int LastSelectedFretboardPatternLocationOffsetIndex { get; set; }

        bool IsLocationBaseOrderWhilePatternSwitch { get; set; }

        float OutsidePatternMarkerBlendWithFretboardColor { get; set;  }

        int ScopedPatternGroupId { get; set; }

        bool IsMutedStringIndicatorEnabled { get; set; }

        bool IsBarreIndicatorEnabled { get; set; }

        bool ShowPatternOutsideNotes { get; set; }

        bool ShowPatternOutsideOverlaidChordBadges { get; set; }

        bool AutoscrollToSelectedPattern { get; set; }

        bool ShowFretboardFretNumbers { get; set; }

        bool IsFretsDistanceEven { get; set; }

        int HalfStringFret { get; set; }

        IntervalEquivalentType AddScaleIntervalEquivalentType { get; set; }

        IntervalEquivalentType IntervalsTypeSettingsIntervalEquivalentType { get; set; }

        /// <summary>
        /// Per-chord settings are keyed by a chord system name string, with get and set methods in
        /// matching pairs for the override flag, the color and the intervals.
        /// </summary>
        bool ShouldOverrideNoteColorWhenChord(string chordSystemName);

        void SetShouldOverrideNoteColorWhenChord(string chordSystemName, bool value);

        Color GetOverrideNoteColorWhenChord(string chordSystemName);

        void SetOverrideNoteColorWhenChord(string chordSystemName, Color color);

        /// <summary>
        /// Names its string key systemName where its neighbours say chordSystemName; both take the
        /// same kind of string key.
        /// </summary>
        IEnumerable<IntervalWithEnharmonic> GetOverrideNoteColorChordIntervals(string systemName);

        void SetOverrideNoteColorChordIntervals(string systemName, IEnumerable<IntervalWithEnharmonic> intervals);

        bool OverrideNoteTextColorWhenTriad { get; set; }

        Color OverrideNoteTextColorWhenTriadColor { get; set; }

        bool ShowScaleIntervals { get; set; }

        bool ShowScaleIntervalsOnScaleDegreeScales { get; set; }

        // ************
        // DB Seed and Migrations
        // ************

        bool ScalesMigrated { get; set; }

        /// <summary>
        /// Migration flags, one per data kind; ISeedDataService exposes a seed Version for scales,
        /// tunings, both palettes and fretboard patterns, but none for focus selection.
        /// </summary>
        bool TuningsMigrated { get; set; }

        bool ScalePalettesMigrated { get; set; }

        bool FretboardPalettesMigrated { get; set; }

        bool FretboardPatternsMigrated { get; set; }

        bool FocusSelectionMigrated { get; set; }

        // ************
        // Interval and Notes Trainer Static Options Selection
        // ************

        IEnumerable<NoteWithEnharmonic> StaticNotes { get; set; }

        /// <summary>
        /// Getter-only default strings again sit beside the settable typed StaticNotes and
        /// StaticIntervals.
        /// </summary>
        string StaticNotesDefault { get; }

        IEnumerable<IntervalWithEnharmonic> StaticIntervals { get; set; }

        string StaticIntervalsDefault { get; }

        bool IsCorrectIntervalsEnharmonics { get; set; }

        bool IsCorrectNotesEnharmonics { get; set; }

        // ************
        // Metronome Settings
        // ************

        int MetronomeBpm { get; set; }

        MetronomeBeepSoundType MetronomeBeepSoundType { get; set; }

        MetronomeBeatSubdivisionType MetronomeBeatSubdivisionType { get; set; }

        int MetronomeNumberOfBeats { get; set; }

        /// <summary>
        /// An array rather than a sequence; the interface does not require its length to match
        /// MetronomeNumberOfBeats.
        /// </summary>
        MetronomeBeatAccentType[] MetronomeBeatsAccents { get; set; }

        bool StopMetronomeWhenLeavingApp { get; set; }

        // ************
        // Scale Search Settings
        // ************

        int SwipeChordStrumBpm { get; set; }

        int SwipePlayNotesSequentiallyBpm { get; set; }

        ScaleSearchType ScaleSearchType { get; set; }

        bool IsScaleSearchApplied { get; set; }

        string ScaleSearchByNameText { get; set; }

        /// <summary>
        /// Each search type keeps its own inputs, matching the IScaleService query parameters:
        /// interval offsets, exact intervals, note offsets and the more-notes flag.
        /// </summary>
        IEnumerable<IntervalOffset> ScaleSearchByIntervalsSelectedIntervalOffsets { get; set; }

        IEnumerable<IntervalWithEnharmonic> ScaleSearchByExactIntervalsSelectedIntervals { get; set; }

        IEnumerable<NoteOffset> ScaleSearchByNotesSelectedNoteOffsets { get; set; }

        bool ScaleSearchByNotesCanHaveMoreNotes { get; set; }

        // ************
        // Melody Trainer Settings
        // ************

        NoteWithEnharmonicAndOctave MelodyTrainerNoteRangeStart { get; set; }

        /// <summary>
        /// The melody trainer keeps its own range, separate from TrainerNoteRangeStart and
        /// TrainerNoteRangeEnd.
        /// </summary>
        NoteWithEnharmonicAndOctave MelodyTrainerNoteRangeEnd { get; set; }

        NoteWithEnharmonicAndOctave MelodyTrainerRootNote { get; set; }

        IEnumerable<IntervalWithEnharmonic> TrainerSelectedIntervalsExclusiveByOffset { get; set; }

        int TrainerNumberOfNotes { get; set; }

        bool IsMelodyTrainerRandomRhythm { get; set; }

        bool IsTrainerRandomRoot { get; set; }

        bool IsTrainerStartOnRoot { get; set; }

        bool IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectly { get; set; }

        bool IsMelodyTrainerReplayEnabled { get; set; }

        int MelodyTrainerBpm { get; set; }

        DateTime MelodyTrainerLastDateDemoMelodiesGranted { get; set; }

        int MelodyTrainerNumberOfDemoMelodiesLeft { get; set; }

        string MelodyTrainerMelodyScaleName { get; set; }

        MelodyTrainerAdditionalLabelType MelodyTrainerAdditionalLabelType { get; set; }

        // ************
        // Chord Progression Trainer Settings
        // ************

        RomanNumeralsChordProgressionType TrainerChordProgressionType { get; set; }


        bool IsCustomPatternGroupOnTop { get; set; }


        // ************
        // Triad Trainer Settings
        // ************

        NoteWithEnharmonic TrainerScaleKey { get; set; }

        int TrainerScaleId { get; set; }

        /// <summary>
        /// Zoom is a double keyed by string count, so fretboards with, say, six and seven strings
        /// can hold different zooms.
        /// </summary>
        double GetZoomForNumberOfStrings(int numberOfStrings);

        void SetZoomForNumberOfStrings(int numberOfStrings, double zoom);

        void ResetZoom();


        /// <summary>
        /// Trainer zoom has its own get, set and reset, separate from the main fretboard zoom
        /// above.
        /// </summary>
        double GetTrainerZoomForNumberOfStrings(int numberOfStrings);

        void SetTrainerZoomForNumberOfStrings(int numberOfStrings, double zoom);

        void ResetTrainerZoom();

        void Clear();
    }
}
