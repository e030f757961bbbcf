/*
 * Stores the fretboard app's user settings in the platform key-value store that
 * Microsoft.Maui.Storage.Preferences provides, with one string key per typed property. Simple
 * values pass straight through Preferences.Get with a default and through Preferences.Set. Enums
 * are stored as ints, colours as ARGB hex text, and lists and notes as JSON or space-separated
 * text that extension methods turn back into model types. Some properties keep the parsed result
 * in a private cache field; the setter and Clear reset that field to null, so the next read parses
 * the stored text again. A few getters first move values from older keys into a newer format and
 * delete the old keys, and the matching setters also delete those keys so a later read cannot
 * overwrite the new value. Zoom factors are JSON lists indexed by string count, padded to
 * MaxNumberOfStrings entries on every read.
 */
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;

namespace GuitarFretboard.Services
{
    /// <summary>
    /// The only state is the set of read caches; every value lives in the default Preferences
    /// store. Two instances therefore share the stored data but keep separate caches, and a write
    /// through one instance does not clear the other's cached copy.
    /// </summary>
    class SettingsService : ISettingsService
    {
        #region Keys

        /// <summary>
        /// Upper bound used by ValidateNumberOfStrings and by the zoom lists, which are padded to
        /// this many entries. Raising it makes older stored lists gain entries of 1 on their next
        /// read. Lowering it leaves longer stored lists as they are, because padding only adds
        /// entries.
        /// </summary>
        private const int MaxNumberOfStrings = 14;

        /// <summary>
        /// Each key is produced with nameof, so the stored key text equals the constant's own name.
        /// Renaming a constant changes the key and makes values saved under the old name
        /// unreachable. The lowercase k in Themekey is part of the stored key and has to stay.
        /// </summary>
        private const string Themekey = nameof(Themekey);
        /// <summary>
        /// Read only by the Key getter's migration, which converts the int stored here into the
        /// string stored under KeyKey and then deletes this key.
        /// </summary>
        private const string RootNoteKey = nameof(RootNoteKey);
        /// <summary>
        /// Holds the NoteWithEnharmonic text written by Serialize, which the Key getter parses with
        /// ToNoteWithEnharmonic.
        /// </summary>
        private const string KeyKey = nameof(KeyKey);
        private const string NumberOfFretsKey = nameof(NumberOfFretsKey);
        private const string NoteMarkerTypeKey = nameof(NoteMarkerTypeKey);
        private const string IsGhostNotesVisibleKey = nameof(IsGhostNotesVisibleKey);
        private const string IsEditingLockedKey = nameof(IsEditingLockedKey);
        private const string SelectedScaleIdKey = nameof(SelectedScaleIdKey);
        private const string SelectedTuningIdKey = nameof(SelectedTuningIdKey);
        private const string SelectedScalePaletteIdKey = nameof(SelectedScalePaletteIdKey);
        private const string SelectedFretboardPaletteIdKey = nameof(SelectedFretboardPaletteIdKey);
        private const string HighlightedChordIdKey = nameof(HighlightedChordIdKey);
        /// <summary>
        /// Backs HighlightedChordStatingParentInterval. The stored key keeps this name, so renaming
        /// it to match the property would lose values that are already saved.
        /// </summary>
        private const string HighlightedChordRootIntervalKey = nameof(HighlightedChordRootIntervalKey);
        /// <summary>
        /// Holds interval offsets as ints joined by single spaces, not JSON, while
        /// SelectedIntervalsKey holds JSON.
        /// </summary>
        private const string HighlightedIntervalsKey = nameof(HighlightedIntervalsKey);
        private const string HighlightedIntervalsColorKey = nameof(HighlightedIntervalsColorKey);
        /// <summary>
        /// Its text format is defined by the Serialize and DeserializeLocations extensions used in
        /// FocusedFretLocations.
        /// </summary>
        private const string FocusedFretLocationsKey = nameof(FocusedFretLocationsKey);
        private const string KeepScreenOnKey = nameof(KeepScreenOnKey);
        private const string NoteMarkerCircleKey = nameof(NoteMarkerCircleKey);
        private const string IsProKey = nameof(IsProKey);
        private const string ProTypeKey = nameof(ProTypeKey);
        private const string NextIsProCheckDateKey = nameof(NextIsProCheckDateKey);
        private const string LastIsProCheckDateKey = nameof(LastIsProCheckDateKey);
        private const string IsAcknowledgedKey = nameof(IsAcknowledgedKey);
        private const string IsPendingPurchaseKey = nameof(IsPendingPurchaseKey);
        private const string LastSubscriptionCheckKey = nameof(LastSubscriptionCheckKey);
        private const string LastAdShowedDateKey = nameof(LastAdShowedDateKey);
        private const string IsLeftyKey = nameof(IsLeftyKey);
        private const string IsHighlightChordNoteKey = nameof(IsHighlightChordNoteKey);
        private const string IsChordhighlightBadgeBorderEnabledKey = nameof(IsChordhighlightBadgeBorderEnabledKey);
        private const string ChordHighlightNoteBadgeShapeKey = nameof(ChordHighlightNoteBadgeShapeKey);
        private const string ChordHighlightBadgeHorizontalPositionKey = nameof(ChordHighlightBadgeHorizontalPositionKey);
        private const string ChordHighlightBadgeVerticalPositionKey = nameof(ChordHighlightBadgeVerticalPositionKey);
        private const string IsCustomChordNoteHighlightColorKey = nameof(IsCustomChordNoteHighlightColorKey);
        private const string CustomChordNoteHighlightColorKey = nameof(CustomChordNoteHighlightColorKey);
        private const string IsCustomChordHighlightBadgeBorderColorKey = nameof(IsCustomChordHighlightBadgeBorderColorKey);
        private const string CustomChordHighlightBadgeBorderColorKey = nameof(CustomChordHighlightBadgeBorderColorKey);
        private const string IsCustomChordHighlightBadgeBackgroundColorKey = nameof(IsCustomChordHighlightBadgeBackgroundColorKey);
        private const string CustomChordHighlightBadgeBackgroundColorKey = nameof(CustomChordHighlightBadgeBackgroundColorKey);
        private const string IsCustomChordHighlightBadgeTextColorKey = nameof(IsCustomChordHighlightBadgeTextColorKey);
        private const string CustomChordHighlightBadgeTextColorKey = nameof(CustomChordHighlightBadgeTextColorKey);
        /// <summary>
        /// ZoomKey and TrainerZoomKey each hold a JSON list of doubles, where index n holds the
        /// zoom for n + 1 strings.
        /// </summary>
        private const string ZoomKey = nameof(ZoomKey);
        private const string TrainerZoomKey = nameof(TrainerZoomKey);
        private const string IsZoomEnabledKey = nameof(IsZoomEnabledKey);
        private const string IsPlayBySwipeEnabledKey = nameof(IsPlayBySwipeEnabledKey);
        private const string SelectedIntervalsKey = nameof(SelectedIntervalsKey);
        private const string IsNoteSoundEnabledKey = nameof(IsNoteSoundEnabledKey);
        private const string IsTrainerSoundEnabledKey = nameof(IsTrainerSoundEnabledKey);
        private const string ShowTuningOctavesKey = nameof(ShowTuningOctavesKey);
        private const string FocusSelectionToolKey = nameof(FocusSelectionToolKey);
        private const string LastFocusSelectionIdKey = nameof(LastFocusSelectionIdKey);
        private const string SnapshotHeightResolutionKey = nameof(SnapshotHeightResolutionKey);
        private const string SnapshotTypeKey = nameof(SnapshotTypeKey);
        private const string SnapshotFromFretKey = nameof(SnapshotFromFretKey);
        private const string SnapshotToFretKey = nameof(SnapshotToFretKey);
        private const string SnapshotAddTitleKey = nameof(SnapshotAddTitleKey);
        private const string OneDotFretsKey = nameof(OneDotFretsKey);
        private const string TwoDotFretsKey = nameof(TwoDotFretsKey);
        private const string SelectedTrainerGameTypeKey = nameof(SelectedTrainerGameTypeKey);
        private const string NextQuestionOnlyOnCorrectAnswerKey = nameof(NextQuestionOnlyOnCorrectAnswerKey);
        private const string IsTrainerAnswerTimeoutEnabledKey = nameof(IsTrainerAnswerTimeoutEnabledKey);
        private const string TrainerAnswerTimeoutKey = nameof(TrainerAnswerTimeoutKey);
        private const string TrainerSelectedNoteOptionsKey = nameof(TrainerSelectedNoteOptionsKey);
        private const string TrainerSelectedIntervalsOptionsKey = nameof(TrainerSelectedIntervalsOptionsKey);
        private const string TrainerStartFretKey = nameof(TrainerStartFretKey);
        private const string TrainerEndFretKey = nameof(TrainerEndFretKey);
        private const string TrainerStartStringKey = nameof(TrainerStartStringKey);
        private const string TrainerEndStringKey = nameof(TrainerEndStringKey);
        private const string TrainerMaxAnswerOptionsKey = nameof(TrainerMaxAnswerOptionsKey);
        private const string TrainerShowWrongAnswerOnTheFretboardKey = nameof(TrainerShowWrongAnswerOnTheFretboardKey);
        /// <summary>
        /// Together with TrainerNoteRangeStartOctaveKey, this is the older two-key form that
        /// TrainerNoteRangeStart merges into the single string under TrainerNoteRangeStartKey. The
        /// three End keys below follow the same pattern.
        /// </summary>
        private const string TrainerNoteRangeStartNoteKey = nameof(TrainerNoteRangeStartNoteKey);
        private const string TrainerNoteRangeStartOctaveKey = nameof(TrainerNoteRangeStartOctaveKey);
        private const string TrainerNoteRangeStartKey = nameof(TrainerNoteRangeStartKey);
        private const string TrainerNoteRangeEndNoteKey = nameof(TrainerNoteRangeEndNoteKey);
        private const string TrainerNoteRangeEndOctaveKey = nameof(TrainerNoteRangeEndOctaveKey);
        private const string TrainerNoteRangeEndKey = nameof(TrainerNoteRangeEndKey);
        private const string IsEarTrainerQuestionReplayEnabledKey = nameof(IsEarTrainerQuestionReplayEnabledKey);
        private const string IsTrainerIntervalAscendingKey = nameof(IsTrainerIntervalAscendingKey);
        private const string IsTrainerIntervalDescendingKey = nameof(IsTrainerIntervalDescendingKey);
        /// <summary>
        /// TrainerRootNoteKey and TrainerRootNoteOctaveKey are the older pair that TrainerKeyNote
        /// merges into TrainerKeyNoteKey.
        /// </summary>
        private const string TrainerRootNoteKey = nameof(TrainerRootNoteKey);
        private const string TrainerRootNoteOctaveKey = nameof(TrainerRootNoteOctaveKey);
        private const string TrainerKeyNoteKey = nameof(TrainerKeyNoteKey);
        private const string IsIntervalAscendingFromRootKey = nameof(IsIntervalAscendingFromRootKey);
        private const string IsIntervalDescendingFromRootKey = nameof(IsIntervalDescendingFromRootKey);
        private const string NotesTypeKey = nameof(NotesTypeKey);
        private const string IntervalsTypeKey = nameof(IntervalsTypeKey);
        private const string MarkerSizeScaleKey = nameof(MarkerSizeScaleKey);
        private const string FretInlayRadiusKey = nameof(FretInlayRadiusKey);
        private const string InlaysTypeKey = nameof(InlaysTypeKey);
        private const string IsAllStringsSameGaugeKey = nameof(IsAllStringsSameGaugeKey);
        /// <summary>
        /// These flags only record whether a migration has been done. This class never sets them;
        /// they read false until a caller stores true.
        /// </summary>
        private const string ScalesMigratedKey = nameof(ScalesMigratedKey);
        private const string TuningsMigratedKey = nameof(TuningsMigratedKey);
        private const string ScalePalettesMigratedKey = nameof(ScalePalettesMigratedKey);
        private const string FretboardPalettesMigratedKey = nameof(FretboardPalettesMigratedKey);
        private const string FretboardPatternsMigratedKey = nameof(FretboardPatternsMigratedKey);
        private const string FocusSelectionMigratedKey = nameof(FocusSelectionMigratedKey);
        private const string FocusKeyChangeActionKey = nameof(FocusKeyChangeActionKey);
        private const string EditFretboardPalettePreviewNumberOfStringsKey = nameof(EditFretboardPalettePreviewNumberOfStringsKey);
        private const string SelectedFretboardPatternIdKey = nameof(SelectedFretboardPatternIdKey);
        private const string SelectedFretboardPatternLocationOffsetIndexKey = nameof(SelectedFretboardPatternLocationOffsetIndexKey);
        private const string LastSelectedFretboardPatternIdKey = nameof(LastSelectedFretboardPatternIdKey);
        private const string LastSelectedFretboardPatternLocationOffsetIndexKey = nameof(LastSelectedFretboardPatternLocationOffsetIndexKey);
        private const string IsLocationBaseOrderWhilePatternSwitchKey = nameof(IsLocationBaseOrderWhilePatternSwitchKey);
        private const string OutsidePatternMarkerBlendWithFretboardColorKey = nameof(OutsidePatternMarkerBlendWithFretboardColorKey);
        private const string ScopedPatternGroupIdKey = nameof(ScopedPatternGroupIdKey);
        private const string IsMutedStringIndicatorEnabledKey = nameof(IsMutedStringIndicatorEnabledKey);
        private const string IsBarreIndicatorEnabledKey = nameof(IsBarreIndicatorEnabledKey);
        private const string ShowPatternOutsideNotesKey = nameof(ShowPatternOutsideNotesKey);
        private const string ShowPatternOutsideOverlaidChordBadgesKey = nameof(ShowPatternOutsideOverlaidChordBadgesKey);
        private const string AutoscrollToSelectedPatternKey = nameof(AutoscrollToSelectedPatternKey);
        private const string ShowFretboardFretNumbersKey = nameof(ShowFretboardFretNumbersKey);
        private const string IsFretsDistanceEvenKey = nameof(IsFretsDistanceEvenKey);
        private const string HalfStringFretKey = nameof(HalfStringFretKey);
        private const string OverrideNoteTextColorWhenTriadKey = nameof(OverrideNoteTextColorWhenTriadKey);
        private const string OverrideNoteTextColorWhenTriadColorKey = nameof(OverrideNoteTextColorWhenTriadColorKey);
        private const string ShowScaleIntervalsKey = nameof(ShowScaleIntervalsKey);
        private const string ShowScaleIntervalsOnScaleDegreeScalesKey = nameof(ShowScaleIntervalsOnScaleDegreeScalesKey);

        /// <summary>
        /// These are composite format strings, not fixed keys. The {0} placeholder is filled with a
        /// chord system name, so one template yields a separate key per chord: "MAJOR" gives
        /// "OverrideNoteColorWhenMAJORChordKey". Changing the text around the placeholder orphans
        /// every stored per-chord value.
        /// </summary>
        private const string OverrideNoteColorWhenChordKey = "OverrideNoteColorWhen{0}ChordKey";
        private const string OverrideNoteColorWhenChordColorKey = "OverrideNoteColorWhen{0}ChordColorKey";
        /// <summary>
        /// The first of these two templates is the older space-separated int format.
        /// GetOverrideNoteColorChordIntervals moves its content under the WithEnharmonic template
        /// and deletes it.
        /// </summary>
        private const string OverrideNoteColorChordIntervalsKey = "OverrideNoteColor{0}ChordIntervalsKey";
        private const string OverrideNoteColorChordIntervalsWithEnharmonicKey = "OverrideNoteColor{0}ChordIntervalsWithEnharmonicKey";
        private const string StaticNotesKey = nameof(StaticNotesKey);
        private const string StaticIntervalsKey = nameof(StaticIntervalsKey);
        private const string IsCorrectIntervalsEnharmonicsKey = nameof(IsCorrectIntervalsEnharmonicsKey);
        private const string IsCorrectNotesEnharmonicsKey = nameof(IsCorrectNotesEnharmonicsKey);
        private const string AddScaleIntervalEquivalentTypeKey = nameof(AddScaleIntervalEquivalentTypeKey);
        private const string IntervalsTypeSettingsIntervalEquivalentTypeKey = nameof(IntervalsTypeSettingsIntervalEquivalentTypeKey);

        private const string MetronomeBpmKey = nameof(MetronomeBpmKey);
        private const string MetronomeBeepSoundTypeKey = nameof(MetronomeBeepSoundTypeKey);
        private const string MetronomeBeatSubdivisionTypeKey = nameof(MetronomeBeatSubdivisionTypeKey);
        private const string MetronomeNumberOfBeatsKey = nameof(MetronomeNumberOfBeatsKey);
        private const string MetronomeBeatsAccentsKey = nameof(MetronomeBeatsAccentsKey);
        private const string StopMetronomeWhenLeavingAppKey = nameof(StopMetronomeWhenLeavingAppKey);

        private const string SwipeChordStrumBpmKey = nameof(SwipeChordStrumBpmKey);
        private const string SwipePlayNotesSequentiallyBpmKey = nameof(SwipePlayNotesSequentiallyBpmKey);

        private const string ScaleSearchTypeKey = nameof(ScaleSearchTypeKey);
        private const string IsScaleSearchAppliedKey = nameof(IsScaleSearchAppliedKey);
        private const string ScaleSearchByNameTextKey = nameof(ScaleSearchByNameTextKey);
        private const string ScaleSearchByIntervalsSelectedIntervalOffsetsKey = nameof(ScaleSearchByIntervalsSelectedIntervalOffsetsKey);
        private const string ScaleSearchByExactIntervalsSelectedIntervalsKey = nameof(ScaleSearchByExactIntervalsSelectedIntervalsKey);
        private const string ScaleSearchByNotesSelectedNoteOffsetsKey = nameof(ScaleSearchByNotesSelectedNoteOffsetsKey);
        private const string ScaleSearchByNotesCanHaveMoreNotesKey = nameof(ScaleSearchByNotesCanHaveMoreNotesKey);

        private const string MelodyTrainerRootNoteKey = nameof(MelodyTrainerRootNoteKey);
        private const string MelodyTrainerNoteRangeStartKey = nameof(MelodyTrainerNoteRangeStartKey);
        private const string MelodyTrainerNoteRangeEndKey = nameof(MelodyTrainerNoteRangeEndKey);
        private const string TrainerSelectedIntervalsExclusiveByOffsetKey = nameof(TrainerSelectedIntervalsExclusiveByOffsetKey);
        private const string TrainerNumberOfNotesKey = nameof(TrainerNumberOfNotesKey);
        private const string IsMelodyTrainerRandomRhythmKey = nameof(IsMelodyTrainerRandomRhythmKey);
        private const string IsTrainerRandomRootKey = nameof(IsTrainerRandomRootKey);
        private const string IsTrainerStartOnRootKey = nameof(IsTrainerStartOnRootKey);
        private const string IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectlyKey = nameof(IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectlyKey);
        private const string IsMelodyTrainerReplayEnabledKey = nameof(IsMelodyTrainerReplayEnabledKey);
        private const string MelodyTrainerBpmKey = nameof(MelodyTrainerBpmKey);
        private const string MelodyTrainerLastDateDemoMelodiesGrantedKey = nameof(MelodyTrainerLastDateDemoMelodiesGrantedKey);
        private const string MelodyTrainerNumberOfDemoMelodiesLeftKey = nameof(MelodyTrainerNumberOfDemoMelodiesLeftKey);
        private const string MelodyTrainerMelodyScaleNameKey = nameof(MelodyTrainerMelodyScaleNameKey);
        private const string MelodyTrainerAdditionalLabelTypeKey = nameof(MelodyTrainerAdditionalLabelTypeKey);
        private const string TrainerChordProgressionTypeKey = nameof(TrainerChordProgressionTypeKey);
        private const string IsCustomPatternGroupOnTopKey = nameof(IsCustomPatternGroupOnTopKey);
        private const string TrainerScaleKeyKey = nameof(TrainerScaleKeyKey);
        private const string TrainerScaleIdKey = nameof(TrainerScaleIdKey);

        #endregion

        #region Values

        /// <summary>
        /// Defaults are prepared in the same JSON form as the stored values, so Preferences.Get can
        /// return them unchanged when the key is missing. They then go through the same FromJson
        /// path as saved data.
        /// </summary>
        private static readonly string OneDotFretsDefault = new int[] { 3, 5, 7, 9, 15, 17, 19, 21 }.ToJson();
        private static readonly string TwoDotFretsDefault = new int[] { 12, 24 }.ToJson();
        /// <summary>
        /// JSON of the sequence CreateMany builds from a factory returning 1 and the count
        /// MaxNumberOfStrings. GetZoom pads any shorter list with 1, so each index from 0 to
        /// MaxNumberOfStrings - 1 can be read even when nothing has been stored.
        /// </summary>
        private static readonly string DefaultZoom = IEnumerableExtensions.CreateMany(_ => 1d, MaxNumberOfStrings).ToJson();
        /// <summary>
        /// The static note and interval defaults are space-separated text, not JSON. That is the
        /// form DeserializeNotesWithEnharmonics and DeserializeIntervalsWithEnharmonics parse for
        /// stored values, and StaticNotesDefault and StaticIntervalsDefault expose these strings.
        /// </summary>
        private static readonly string DefaultStaticNotes = "C C# D D# E F F# G G# A A# B";
        private static readonly string DefaultStaticIntervals = "1 b2 2 b3 3 4 b5 5 b6 6 b7 7";
        /// <summary>
        /// The trainer option defaults repeat the text of the static defaults in separate fields,
        /// so editing one pair leaves the other unchanged.
        /// </summary>
        private static readonly string DefaultTrainerSelectedNoteOptions = "C C# D D# E F F# G G# A A# B";
        private static readonly string DefaultTrainerSelectedIntervalsOptions = "1 b2 2 b3 3 4 b5 5 b6 6 b7 7";
        /// <summary>
        /// Twelve accents, the first Down and the other eleven Up, serialized to a JSON array.
        /// MetronomeNumberOfBeats defaults to 4, and nothing in this class ties the array's length
        /// to that count.
        /// </summary>
        private static readonly string DefaultMetronomeBeatsAccents =
            new MetronomeBeatAccentType[] {
                MetronomeBeatAccentType.Down,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
                MetronomeBeatAccentType.Up,
            }.ToJson();
        /// <summary>
        /// Space-separated interval text, parsed by DeserializeIntervalsWithEnharmonics when
        /// TrainerSelectedIntervalsExclusiveByOffsetKey is missing.
        /// </summary>
        private static readonly string DefaultTrainerSelectedIntervalsExclusiveByOffset = "1 2 3 4 5 6 7";
        /// <summary>
        /// Default for MelodyTrainerMelodyScaleName. It is returned as plain text and is not
        /// checked here against any list of scales.
        /// </summary>
        private static readonly string DefaultMelodyTrainerMelodyScaleName = "Ionian (Major scale)";

        #endregion

        #region Cache

        /// <summary>
        /// Each cache holds the parsed form of one stored value, and null means not read yet, so
        /// the next get parses the stored text. Setters and Clear reset caches to null. Writes that
        /// other code makes directly to Preferences under the same key are not seen while a cache
        /// is filled.
        /// </summary>
        private NoteWithEnharmonic? _keyNoteCache = null;
        private IEnumerable<IntervalOffset> _highlightedIntervalsCache = null;
        private Color _highlightedIntervalColorCache = null;
        /// <summary>
        /// Filled only when stored text exists. The getter returns null for a missing or empty
        /// value without filling this field, so those reads query Preferences every time.
        /// </summary>
        private IEnumerable<FretboardLocation> _focusedFreLocationsCache = null;
        private Color _customChordNoteHighlightColorCache = null;
        private Color _customChordHighlightBadgeBorderColorCache = null;
        private Color _customChordHighlightBadgeBackgroundColorCache = null;
        private Color _customChordHighlightBadgeTextColorCache = null;
        private Color _overrideNoteTextColorWhenTriadColorCache = null;
        private IEnumerable<NoteWithEnharmonic> _staticNotesCache = null;
        private IEnumerable<IntervalWithEnharmonic> _staticIntervalsCache = null;
        private NoteWithEnharmonicAndOctave? _trainerKeyNoteCache = null;
        private NoteWithEnharmonicAndOctave? _trainerNoteRangeStartCache = null;
        private NoteWithEnharmonicAndOctave? _trainerNoteRangeEndCache = null;
        private IEnumerable<IntervalOffset> _scaleSearchByIntervalsSelectedIntervalOffsetsCache = null;
        private IEnumerable<IntervalWithEnharmonic> _scaleSearchByExactIntervalsSelectedIntervalsCache = null;
        private IEnumerable<IntervalWithEnharmonic> _trainerSelectedIntervalsExclusiveByOffsetCache = null;
        private IEnumerable<NoteOffset> _scaleSearchByNotesSelectedNoteOffsetsCache = null;
        private NoteWithEnharmonic? _trainerScaleKeyCache = null;

        #endregion

        #region ISettingsService implementation

        /// <summary>
        /// The enum is stored as its int value and cast back on read, and a missing key returns the
        /// default member's int. Reordering or renumbering members changes the meaning of numbers
        /// already stored. Every enum-typed property below uses the same scheme.
        /// </summary>
        public Theme Theme { get => (Theme)Preferences.Get(Themekey, (int)Theme.Light); set => Preferences.Set(Themekey, (int)value); }

        /// <summary>
        /// The app-wide key note, stored as Serialize text under KeyKey and cached after the first
        /// parse.
        /// </summary>
        public NoteWithEnharmonic Key
        {
            get
            {
                // The legacy key holds a NoteOffset as an int. The key is removed right after
                // reading, so this branch runs once per stored legacy value, and afterwards only
                // the cached or stored path below is used.
                if (Preferences.ContainsKey(RootNoteKey)) // Migration
                {
                    var keyNote = (NoteOffset)Preferences.Get(RootNoteKey, (int)NoteOffset.E);
                    Preferences.Remove(RootNoteKey);
                    // Clearing the cache before writing makes the return below parse the migrated
                    // text, not a value parsed before migration.
                    _keyNoteCache = null;
                    // The old number is converted with OldNoteOffsetToNewNoteOffset, made into a
                    // NoteWithEnharmonic, and stored with Serialize. That is the same format the
                    // setter writes, so later reads need no special case.
                    Preferences.Set(KeyKey, keyNote.OldNoteOffsetToNewNoteOffset().ToNoteWithEnharmonic().Serialize());
                }
                // Parses once and keeps the result. With nothing stored, the text "E" is parsed,
                // so a fresh install reads the key as E.
                return _keyNoteCache ?? (_keyNoteCache = Preferences.Get(KeyKey, "E").ToNoteWithEnharmonic()); 
            }
            set
            {
                // Deletes the legacy key before writing. If it stayed, the next get would run the
                // migration and overwrite the value just set with the old one.
                if (Preferences.ContainsKey(RootNoteKey)) Preferences.Remove(RootNoteKey);
                // The cache is nulled rather than set to value, so the next get returns what
                // parses back from the stored text.
                _keyNoteCache = null; 
                Preferences.Set(KeyKey, value.Serialize());
            }
        }

        /// <summary>
        /// Defaults to 24 frets, the same number as SnapshotToFret's default.
        /// </summary>
        public int NumberOfFrets { get => Preferences.Get(NumberOfFretsKey, 24); set => Preferences.Set(NumberOfFretsKey, value); }

        public NoteMarkerType NoteMarkerType { get => (NoteMarkerType)Preferences.Get(NoteMarkerTypeKey, (int)NoteMarkerType.Note); set => Preferences.Set(NoteMarkerTypeKey, (int)value); }

        public bool IsGhostNotesVisible { get => Preferences.Get(IsGhostNotesVisibleKey, false); set => Preferences.Set(IsGhostNotesVisibleKey, value); }

        /// <summary>
        /// Editing starts locked on a fresh install.
        /// </summary>
        public bool IsEditingLocked { get => Preferences.Get(IsEditingLockedKey, true); set => Preferences.Set(IsEditingLockedKey, value); }

        /// <summary>
        /// The id properties all default to 0 when nothing is stored. Whether 0 refers to a real
        /// item is up to the callers that look it up.
        /// </summary>
        public int SelectedScaleId { get => Preferences.Get(SelectedScaleIdKey, 0); set => Preferences.Set(SelectedScaleIdKey, value); }

        public int SelectedTuningId { get => Preferences.Get(SelectedTuningIdKey, 0); set => Preferences.Set(SelectedTuningIdKey, value); }

        public int SelectedScalePaletteId { get => Preferences.Get(SelectedScalePaletteIdKey, 0); set => Preferences.Set(SelectedScalePaletteIdKey, value); }

        public int SelectedFretboardPaletteId { get => Preferences.Get(SelectedFretboardPaletteIdKey, 0); set => Preferences.Set(SelectedFretboardPaletteIdKey, value); }

        public int HighlightedChordId { get => Preferences.Get(HighlightedChordIdKey, 0); set => Preferences.Set(HighlightedChordIdKey, value); }

        /// <summary>
        /// Stored under HighlightedChordRootIntervalKey, with Unison as the default.
        /// </summary>
        public IntervalOffset HighlightedChordStatingParentInterval { get => (IntervalOffset)Preferences.Get(HighlightedChordRootIntervalKey, (int)IntervalOffset.Unison); set => Preferences.Set(HighlightedChordRootIntervalKey, (int)value); }

        /// <summary>
        /// A list of IntervalOffset stored as space-separated ints and cached after the first
        /// parse.
        /// </summary>
        public IEnumerable<IntervalOffset> HighlightedIntervals
        {
            get
            {
                // A non-null cache is returned as it is, including an empty list, so an empty
                // selection is parsed only once.
                if (_highlightedIntervalsCache != null) return _highlightedIntervalsCache;

                var intervalString = Preferences.Get(HighlightedIntervalsKey, string.Empty);
                // A missing key and an empty stored string both give an empty list, not null. The
                // empty string is what the setter writes for an empty selection.
                if (string.IsNullOrEmpty(intervalString))
                {
                    _highlightedIntervalsCache = new List<IntervalOffset>();
                    return _highlightedIntervalsCache;
                }

                // For example, stored "0 4 7" splits into "0", "4" and "7", and each is parsed and
                // cast to IntervalOffset, giving three values. int.Parse throws on any token that
                // is not a whole number, including the empty token that two adjacent spaces would
                // produce.
                _highlightedIntervalsCache = intervalString.Split(' ').Select(x => (IntervalOffset)int.Parse(x)).ToList();
                return _highlightedIntervalsCache;
            }
            set
            {
                // The cache is dropped before writing, so the next get parses the new text.
                _highlightedIntervalsCache = null;
                // Each value is written as its underlying int. An empty sequence joins to an empty
                // string, which reads back as an empty list.
                var intervalString = string.Join(" ", value.Select(x => (int)x).ToList());
                Preferences.Set(HighlightedIntervalsKey, intervalString);
            }
        }

        /// <summary>
        /// The colour is parsed from hex text on first read and cached until the setter or Clear
        /// resets it.
        /// </summary>
        public Color HighlightedIntervalsColor
        {
            get
            {
                if (_highlightedIntervalColorCache != null) return _highlightedIntervalColorCache;
                else
                {
                    // Color.FromArgb parses the stored hex text. With nothing stored it parses
                    // "#000000".
                    _highlightedIntervalColorCache = Color.FromArgb(Preferences.Get(HighlightedIntervalsColorKey, "#000000"));
                    return _highlightedIntervalColorCache;
                }
            }
            // ToArgbHex(true) includes the alpha channel, so transparency survives a write and a
            // later read through FromArgb.
            set { _highlightedIntervalColorCache = null; Preferences.Set(HighlightedIntervalsColorKey, value.ToArgbHex(true)); }
        }

        /// <summary>
        /// Fret locations stored as text from the Serialize extension and parsed with
        /// DeserializeLocations.
        /// </summary>
        public IEnumerable<FretboardLocation> FocusedFretLocations
        {
            get
            {
                if (_focusedFreLocationsCache != null) return _focusedFreLocationsCache;

                var serialized = Preferences.Get(FocusedFretLocationsKey, string.Empty);
                // Returns null, not an empty sequence, when nothing is stored, so callers have to
                // handle null. Null is not cached.
                if (string.IsNullOrEmpty(serialized)) return null;
                _focusedFreLocationsCache = serialized.DeserializeLocations();
                return _focusedFreLocationsCache;
            }
            set 
            { 
                _focusedFreLocationsCache = null;
                // A null value is passed to Preferences.Set as null instead of being serialized.
                var tmp = value == null ? null : value.Serialize();
                Preferences.Set(FocusedFretLocationsKey, tmp);
            }
        }

        public bool KeepScreenOn { get => Preferences.Get(KeepScreenOnKey, true); set => Preferences.Set(KeepScreenOnKey, value); }

        public bool NoteMarkerCircle { get => Preferences.Get(NoteMarkerCircleKey, true); set => Preferences.Set(NoteMarkerCircleKey, value); }

        public bool IsPro { get => Preferences.Get(IsProKey, false); set => Preferences.Set(IsProKey, value); }

        public ProType ProType { get => (ProType)Preferences.Get(ProTypeKey, (int)ProType.Forever); set => Preferences.Set(ProTypeKey, (int)value); }

        /// <summary>
        /// A missing date key reads as DateTime.MinValue, which is earlier than any real date, so
        /// comparisons treat it as the earliest possible time. The other DateTime properties use
        /// the same default.
        /// </summary>
        public DateTime NextIsProCheckDate { get => Preferences.Get(NextIsProCheckDateKey, DateTime.MinValue); set => Preferences.Set(NextIsProCheckDateKey, value); }

        public DateTime LastIsProCheckDate { get => Preferences.Get(LastIsProCheckDateKey, DateTime.MinValue); set => Preferences.Set(LastIsProCheckDateKey, value); }

        public DateTime LastAdShowedDate { get => Preferences.Get(LastAdShowedDateKey, DateTime.MinValue); set => Preferences.Set(LastAdShowedDateKey, value); }

        public bool IsLefty { get => Preferences.Get(IsLeftyKey, false); set => Preferences.Set(IsLeftyKey, value); }

        public bool IsHighlightChordNote
        {
            get => Preferences.Get(IsHighlightChordNoteKey, true);
            set => Preferences.Set(IsHighlightChordNoteKey, value);
        }

        public bool IsChordhighlightBadgeBorderEnabled
        {
            get => Preferences.Get(IsChordhighlightBadgeBorderEnabledKey, true);
            set => Preferences.Set(IsChordhighlightBadgeBorderEnabledKey, value);
        }

        public MarkerBadgeBackgroundType ChordHighlightNoteBadgeShape
        {
            get => (MarkerBadgeBackgroundType)Preferences.Get(ChordHighlightNoteBadgeShapeKey, (int)MarkerBadgeBackgroundType.Circle);
            set => Preferences.Set(ChordHighlightNoteBadgeShapeKey, (int)value);
        }

        public MarkerBadgeHorizontalPosition ChordHighlightBadgeHorizontalPosition
        {
            get => (MarkerBadgeHorizontalPosition)Preferences.Get(ChordHighlightBadgeHorizontalPositionKey, (int)MarkerBadgeHorizontalPosition.Right);
            set => Preferences.Set(ChordHighlightBadgeHorizontalPositionKey, (int)value);
        }

        public MarkerBadgeVerticalPosition ChordHighlightBadgeVerticalPosition
        {
            get => (MarkerBadgeVerticalPosition)Preferences.Get(ChordHighlightBadgeVerticalPositionKey, (int)MarkerBadgeVerticalPosition.Top);
            set => Preferences.Set(ChordHighlightBadgeVerticalPositionKey, (int)value);
        }

        /// <summary>
        /// Each IsCustom flag here defaults to true and pairs with a Color property that keeps its
        /// own cache.
        /// </summary>
        public bool IsCustomChordNoteHighlightColor
        {
            get => Preferences.Get(IsCustomChordNoteHighlightColorKey, true);
            set => Preferences.Set(IsCustomChordNoteHighlightColorKey, value);
        }

        /// <summary>
        /// Uses the same cache pattern as HighlightedIntervalsColor, with "#000000" as the default.
        /// </summary>
        public Color CustomChordNoteHighlightColor
        {
            get
            {
                if (_customChordNoteHighlightColorCache != null) return _customChordNoteHighlightColorCache;
                _customChordNoteHighlightColorCache = Color.FromArgb(Preferences.Get(CustomChordNoteHighlightColorKey, "#000000"));
                return _customChordNoteHighlightColorCache;
            }
            set { _customChordNoteHighlightColorCache = null; Preferences.Set(CustomChordNoteHighlightColorKey, value.ToArgbHex(true)); }
        }

        public bool IsCustomChordHighlightBadgeBorderColor
        {
            get => Preferences.Get(IsCustomChordHighlightBadgeBorderColorKey, true);
            set => Preferences.Set(IsCustomChordHighlightBadgeBorderColorKey, value);
        }

        public Color CustomChordHighlightBadgeBorderColor
        {
            get
            {
                if (_customChordHighlightBadgeBorderColorCache != null) return _customChordHighlightBadgeBorderColorCache;
                _customChordHighlightBadgeBorderColorCache = Color.FromArgb(Preferences.Get(CustomChordHighlightBadgeBorderColorKey, "#000000"));
                return _customChordHighlightBadgeBorderColorCache;
            }
            set { _customChordHighlightBadgeBorderColorCache = null; Preferences.Set(CustomChordHighlightBadgeBorderColorKey, value.ToArgbHex(true)); }
        }

        public bool IsCustomChordHighlightBadgeBackgroundColor
        {
            get => Preferences.Get(IsCustomChordHighlightBadgeBackgroundColorKey, true);
            set => Preferences.Set(IsCustomChordHighlightBadgeBackgroundColorKey, value);
        }

        public Color CustomChordHighlightBadgeBackgroundColor
        {
            get
            {
                if (_customChordHighlightBadgeBackgroundColorCache != null) return _customChordHighlightBadgeBackgroundColorCache;
                // The background default is "#00FF00", while the note, border and text colours
                // default to "#000000".
                _customChordHighlightBadgeBackgroundColorCache = Color.FromArgb(Preferences.Get(CustomChordHighlightBadgeBackgroundColorKey, "#00FF00"));
                return _customChordHighlightBadgeBackgroundColorCache;
            }
            set { _customChordHighlightBadgeBackgroundColorCache = null; Preferences.Set(CustomChordHighlightBadgeBackgroundColorKey, value.ToArgbHex(true)); }
        }

        public bool IsCustomChordHighlightBadgeTextColor
        {
            get => Preferences.Get(IsCustomChordHighlightBadgeTextColorKey, true);
            set => Preferences.Set(IsCustomChordHighlightBadgeTextColorKey, value);
        }

        public Color CustomChordHighlightBadgeTextColor
        {
            get
            {
                if (_customChordHighlightBadgeTextColorCache != null) return _customChordHighlightBadgeTextColorCache;
                _customChordHighlightBadgeTextColorCache = Color.FromArgb(Preferences.Get(CustomChordHighlightBadgeTextColorKey, "#000000"));
                return _customChordHighlightBadgeTextColorCache;
            }
            set { _customChordHighlightBadgeTextColorCache = null; Preferences.Set(CustomChordHighlightBadgeTextColorKey, value.ToArgbHex(true)); }
        }

        /// <summary>
        /// Stored as JSON through ToJson and FromJson and not cached. Each get deserializes again
        /// and returns a new object, and missing or empty text gives null.
        /// </summary>
        public IEnumerable<IntervalOffset> SelectedIntervals
        {
            get
            {
                var serialized = Preferences.Get(SelectedIntervalsKey, string.Empty);
                if (string.IsNullOrEmpty(serialized)) return null;
                return serialized.FromJson<IEnumerable<IntervalOffset>>();
            }
            set
            {
                // Writes value.ToJson() directly; there is no cache to reset.
                var serialized = value.ToJson();
                Preferences.Set(SelectedIntervalsKey, serialized);
            }
        }

        public bool IsNoteSoundEnabled { get => Preferences.Get(IsNoteSoundEnabledKey, true); set => Preferences.Set(IsNoteSoundEnabledKey, value); }

        public bool IsTrainerSoundEnabled { get => Preferences.Get(IsTrainerSoundEnabledKey, true); set => Preferences.Set(IsTrainerSoundEnabledKey, value); }

        public bool ShowTuningOctaves { get => Preferences.Get(ShowTuningOctavesKey, false); set => Preferences.Set(ShowTuningOctavesKey, value); }

        public bool IsZoomEnabled { get => Preferences.Get(IsZoomEnabledKey, true); set => Preferences.Set(IsZoomEnabledKey, value); }

        public bool IsPlayBySwipeEnabled { get => Preferences.Get(IsPlayBySwipeEnabledKey, true); set => Preferences.Set(IsPlayBySwipeEnabledKey, value); }

        public FocusSelectionTool FocusSelectionTool
        {
            get => (FocusSelectionTool)Preferences.Get(FocusSelectionToolKey, (int)FocusSelectionTool.Note);
            set => Preferences.Set(FocusSelectionToolKey, (int)value);
        }

        public int LastFocusSelectionId { get => Preferences.Get(LastFocusSelectionIdKey, 0); set => Preferences.Set(LastFocusSelectionIdKey, value); }

        /// <summary>
        /// Snapshot settings default to a height of 512, frets 0 to 24, the whole-fretboard type
        /// and a title.
        /// </summary>
        public int SnapshotHeightResolution { get => Preferences.Get(SnapshotHeightResolutionKey, 512); set => Preferences.Set(SnapshotHeightResolutionKey, value); }

        public FretboardSnapshotType SnapshotType { get => (FretboardSnapshotType)Preferences.Get(SnapshotTypeKey, (int)FretboardSnapshotType.Whole); set => Preferences.Set(SnapshotTypeKey, (int)value); }

        public int SnapshotFromFret { get => Preferences.Get(SnapshotFromFretKey, 0); set => Preferences.Set(SnapshotFromFretKey, value); }

        public int SnapshotToFret { get => Preferences.Get(SnapshotToFretKey, 24); set => Preferences.Set(SnapshotToFretKey, value); }

        public bool SnapshotAddTitle { get => Preferences.Get(SnapshotAddTitleKey, true); set => Preferences.Set(SnapshotAddTitleKey, value); }

        /// <summary>
        /// A missing key reads the JSON default 3, 5, 7, 9, 15, 17, 19, 21. A stored empty string
        /// gives null. Each read deserializes a new sequence.
        /// </summary>
        public IEnumerable<int> OneDotFrets
        {
            get
            {
                var serialized = Preferences.Get(OneDotFretsKey, OneDotFretsDefault);
                if (string.IsNullOrEmpty(serialized)) return null;
                return serialized.FromJson<IEnumerable<int>>();
            }
            set
            {
                var serialized = value.ToJson();
                Preferences.Set(OneDotFretsKey, serialized);
            }
        }

        /// <summary>
        /// Same pattern as OneDotFrets, with a default of 12 and 24.
        /// </summary>
        public IEnumerable<int> TwoDotFrets
        {
            get
            {
                var serialized = Preferences.Get(TwoDotFretsKey, TwoDotFretsDefault);
                if (string.IsNullOrEmpty(serialized)) return null;
                return serialized.FromJson<IEnumerable<int>>();
            }
            set
            {
                var serialized = value.ToJson();
                Preferences.Set(TwoDotFretsKey, serialized);
            }
        }

        public TrainerGameType SelectedTrainerGameType
        {
            get => (TrainerGameType)Preferences.Get(SelectedTrainerGameTypeKey, (int)TrainerGameType.FindNote);
            set => Preferences.Set(SelectedTrainerGameTypeKey, (int)value);
        }

        public bool NextQuestionOnlyOnCorrectAnswer
        {
            get => Preferences.Get(NextQuestionOnlyOnCorrectAnswerKey, true);
            set => Preferences.Set(NextQuestionOnlyOnCorrectAnswerKey, value);
        }

        public bool IsTrainerAnswerTimeoutEnabled
        {
            get => Preferences.Get(IsTrainerAnswerTimeoutEnabledKey, false);
            set => Preferences.Set(IsTrainerAnswerTimeoutEnabledKey, value);
        }

        /// <summary>
        /// Defaults to 15. Whether this applies is decided by IsTrainerAnswerTimeoutEnabled, which
        /// defaults to false.
        /// </summary>
        public int TrainerAnswerTimeout
        {
            get => Preferences.Get(TrainerAnswerTimeoutKey, 15);
            set => Preferences.Set(TrainerAnswerTimeoutKey, value);
        }

        /// <summary>
        /// A missing key gives the twelve default intervals. Unlike SelectedIntervals, an empty
        /// stored string gives an empty array, not null.
        /// </summary>
        public IEnumerable<IntervalWithEnharmonic> TrainerSelectedIntervalsOptions
        {
            get
            {
                var serialized = Preferences.Get(TrainerSelectedIntervalsOptionsKey, DefaultTrainerSelectedIntervalsOptions);
                if (string.IsNullOrEmpty(serialized)) return Array.Empty<IntervalWithEnharmonic>();
                return serialized.DeserializeIntervalsWithEnharmonics();
            }
            // Writes the Serialize text directly; this property has no cache.
            set => Preferences.Set(TrainerSelectedIntervalsOptionsKey, value.Serialize());
        }

        /// <summary>
        /// Exposes the default note text so callers can restore or compare against it without going
        /// through Preferences.
        /// </summary>
        public string TrainerDefaultSelectedNoteOptions => DefaultTrainerSelectedNoteOptions;

        public IEnumerable<NoteWithEnharmonic> TrainerSelectedNoteOptions
        {
            get
            {
                var serialized = Preferences.Get(TrainerSelectedNoteOptionsKey, DefaultTrainerSelectedNoteOptions);
                if (string.IsNullOrEmpty(serialized)) return Array.Empty<NoteWithEnharmonic>();
                return serialized.DeserializeNotesWithEnharmonics();
            }
            set => Preferences.Set(TrainerSelectedNoteOptionsKey, value.Serialize());
        }

        public string TrainerDefaultSelectedIntervalsOptions => DefaultTrainerSelectedIntervalsOptions;

        /// <summary>
        /// The trainer range defaults to frets 0 to 5 and strings 1 to 6. Nothing here checks that
        /// a start value is not past its end value.
        /// </summary>
        public int TrainerStartFret { get => Preferences.Get(TrainerStartFretKey, 0); set => Preferences.Set(TrainerStartFretKey, value); }

        public int TrainerEndFret { get => Preferences.Get(TrainerEndFretKey, 5); set => Preferences.Set(TrainerEndFretKey, value); }

        public int TrainerStartString { get => Preferences.Get(TrainerStartStringKey, 1); set => Preferences.Set(TrainerStartStringKey, value); }

        public int TrainerEndString { get => Preferences.Get(TrainerEndStringKey, 6); set => Preferences.Set(TrainerEndStringKey, value); }

        /// <summary>
        /// A note with enharmonic and octave, stored as SerializeWithOctave text and cached, with a
        /// one-time move from an older two-key form.
        /// </summary>
        public NoteWithEnharmonicAndOctave TrainerNoteRangeStart
        {
            get
            {
                // The older form kept the note as an int under one key and the octave under
                // another. The note key alone triggers migration.
                if (Preferences.ContainsKey(TrainerNoteRangeStartNoteKey)) // Migration
                {
                    var note = (NoteOffset)Preferences.Get(TrainerNoteRangeStartNoteKey, (int)NoteOffset.E);
                    // If only the note key is present, the octave falls back to 2, the same octave
                    // as the "E2" default below.
                    var octave = Preferences.Get(TrainerNoteRangeStartOctaveKey, 2);
                    // Both legacy keys are removed before the new key is written, so this branch
                    // does not run again for the same data.
                    Preferences.Remove(TrainerNoteRangeStartNoteKey);
                    Preferences.Remove(TrainerNoteRangeStartOctaveKey);
                    _trainerNoteRangeStartCache = null; 
                    var newNote = note.OldNoteOffsetToNewNoteOffset().ToNoteWithEnharmonic();
                    // Note and enharmonic come from the converted legacy number and the octave
                    // from the second key. A stored octave of 3, for example, gives Octave 3 in
                    // the text written by SerializeWithOctave.
                    var migratedValue = new NoteWithEnharmonicAndOctave() { Note = newNote.Note, Enharmonic = newNote.Enharmonic, Octave = octave };
                    Preferences.Set(TrainerNoteRangeStartKey, migratedValue.SerializeWithOctave());
                }
                // With nothing stored, the text "E2" is parsed.
                return _trainerNoteRangeStartCache ?? (_trainerNoteRangeStartCache = Preferences.Get(TrainerNoteRangeStartKey, "E2").ToNoteWithEnharmonicAndOctave());
            }
            // As in Key, the setter deletes the legacy pair so a later get does not replace the
            // new value with the migrated old one.
            set { if (Preferences.ContainsKey(TrainerNoteRangeStartNoteKey))
                {
                    Preferences.Remove(TrainerNoteRangeStartNoteKey);
                    Preferences.Remove(TrainerNoteRangeStartOctaveKey);
                }
                _trainerNoteRangeStartCache = null; 
                Preferences.Set(TrainerNoteRangeStartKey, value.SerializeWithOctave());
            }
        }

        /// <summary>
        /// Mirrors TrainerNoteRangeStart, with 5 as the octave fallback and "E5" as the stored
        /// default.
        /// </summary>
        public NoteWithEnharmonicAndOctave TrainerNoteRangeEnd
        {
            get
            {
                if (Preferences.ContainsKey(TrainerNoteRangeEndNoteKey)) // Migration
                {
                    var note = (NoteOffset)Preferences.Get(TrainerNoteRangeEndNoteKey, (int)NoteOffset.E);
                    // Falls back to octave 5 if only the legacy note key exists, matching the "E5"
                    // default below.
                    var octave = Preferences.Get(TrainerNoteRangeEndOctaveKey, 5);
                    Preferences.Remove(TrainerNoteRangeEndNoteKey);
                    Preferences.Remove(TrainerNoteRangeEndOctaveKey);
                    _trainerNoteRangeEndCache = null;
                    var newNote = note.OldNoteOffsetToNewNoteOffset().ToNoteWithEnharmonic();
                    var migratedValue = new NoteWithEnharmonicAndOctave() { Note = newNote.Note, Enharmonic = newNote.Enharmonic, Octave = octave };
                    Preferences.Set(TrainerNoteRangeEndKey, migratedValue.SerializeWithOctave());
                }
                return _trainerNoteRangeEndCache ?? (_trainerNoteRangeEndCache = Preferences.Get(TrainerNoteRangeEndKey, "E5").ToNoteWithEnharmonicAndOctave());
            }
            set { if (Preferences.ContainsKey(TrainerNoteRangeEndNoteKey))
                {
                    Preferences.Remove(TrainerNoteRangeEndNoteKey);
                    Preferences.Remove(TrainerNoteRangeEndOctaveKey);
                }
                _trainerNoteRangeEndCache = null; 
                Preferences.Set(TrainerNoteRangeEndKey, value.SerializeWithOctave());
            }
        }

        public int TrainerMaxAnswerOptions { get => Preferences.Get(TrainerMaxAnswerOptionsKey, 6); set => Preferences.Set(TrainerMaxAnswerOptionsKey, value); }

        public bool TrainerShowWrongAnswerOnTheFretboard
        {
            get => Preferences.Get(TrainerShowWrongAnswerOnTheFretboardKey, false);
            set => Preferences.Set(TrainerShowWrongAnswerOnTheFretboardKey, value);
        }

        public bool IsEarTrainerQuestionReplayEnabled
        {
            get => Preferences.Get(IsEarTrainerQuestionReplayEnabledKey, true);
            set => Preferences.Set(IsEarTrainerQuestionReplayEnabledKey, value);
        }

        /// <summary>
        /// Ascending defaults to true and descending to false. The two flags are independent, and
        /// nothing here prevents both from being false.
        /// </summary>
        public bool IsTrainerIntervalAscending
        {
            get => Preferences.Get(IsTrainerIntervalAscendingKey, true);
            set => Preferences.Set(IsTrainerIntervalAscendingKey, value);
        }

        public bool IsTrainerIntervalDescending
        {
            get => Preferences.Get(IsTrainerIntervalDescendingKey, false);
            set => Preferences.Set(IsTrainerIntervalDescendingKey, value);
        }

        /// <summary>
        /// Same migration shape as TrainerNoteRangeStart, reading TrainerRootNoteKey and
        /// TrainerRootNoteOctaveKey, with octave fallback 3 and the stored default "E3".
        /// </summary>
        public NoteWithEnharmonicAndOctave TrainerKeyNote
        {
            get
            {
                if (Preferences.ContainsKey(TrainerRootNoteKey)) // Migration
                {
                    var rootNote = (NoteOffset)Preferences.Get(TrainerRootNoteKey, (int)NoteOffset.E);
                    var octave = Preferences.Get(TrainerRootNoteOctaveKey, 3);
                    Preferences.Remove(TrainerRootNoteKey);
                    Preferences.Remove(TrainerRootNoteOctaveKey);
                    _trainerKeyNoteCache = null;
                    var newRootNote = rootNote.OldNoteOffsetToNewNoteOffset().ToNoteWithEnharmonic();
                    var migratedValue = new NoteWithEnharmonicAndOctave() { Note = newRootNote.Note, Enharmonic = newRootNote.Enharmonic, Octave = octave };
                    Preferences.Set(TrainerKeyNoteKey, migratedValue.SerializeWithOctave());
                }
                return _trainerKeyNoteCache ?? (_trainerKeyNoteCache = Preferences.Get(TrainerKeyNoteKey, "E3").ToNoteWithEnharmonicAndOctave());
            }
            // Removes the legacy pair before writing, so a later get cannot run the migration over
            // the value being set.
            set { if (Preferences.ContainsKey(TrainerRootNoteKey))
                {
                    Preferences.Remove(TrainerRootNoteKey);
                    Preferences.Remove(TrainerRootNoteOctaveKey);
                }
                _trainerKeyNoteCache = null; 
                Preferences.Set(TrainerKeyNoteKey, value.SerializeWithOctave());
            }
        }

        public bool IsIntervalAscendingFromRoot { get => Preferences.Get(IsIntervalAscendingFromRootKey, true); set => Preferences.Set(IsIntervalAscendingFromRootKey, value); }

        public bool IsIntervalDescendingFromRoot { get => Preferences.Get(IsIntervalDescendingFromRootKey, false); set => Preferences.Set(IsIntervalDescendingFromRootKey, value); }

        public NotesType NotesType { get => (NotesType)Preferences.Get(NotesTypeKey, (int)NotesType.English); set => Preferences.Set(NotesTypeKey, (int)value); }

        public IntervalsType IntervalsType { get => (IntervalsType)Preferences.Get(IntervalsTypeKey, (int)IntervalsType.Numbers); set => Preferences.Set(IntervalsTypeKey, (int)value); }

        /// <summary>
        /// Float settings are stored directly as floats. The marker scale defaults to 1, the inlay
        /// radius to 10 and the outside-pattern blend to 0.3.
        /// </summary>
        public float MarkerSizeScale { get => Preferences.Get(MarkerSizeScaleKey, 1f); set => Preferences.Set(MarkerSizeScaleKey, value); }

        public InlaysType InlaysType { get => (InlaysType)Preferences.Get(InlaysTypeKey, (int)InlaysType.Dots); set => Preferences.Set(InlaysTypeKey, (int)value); }

        public float FretInlayRadius { get => Preferences.Get(FretInlayRadiusKey, 10f); set => Preferences.Set(FretInlayRadiusKey, value); }

        public bool IsAllStringsSameGauge { get => Preferences.Get(IsAllStringsSameGaugeKey, false); set => Preferences.Set(IsAllStringsSameGaugeKey, value); }

        public FocusKeyChangeAction FocusKeyChangeAction { get => (FocusKeyChangeAction)Preferences.Get(FocusKeyChangeActionKey, (int)FocusKeyChangeAction.None); set => Preferences.Set(FocusKeyChangeActionKey, (int)value); }

        public int EditFretboardPalettePreviewNumberOfStrings { get => Preferences.Get(EditFretboardPalettePreviewNumberOfStringsKey, 6); set => Preferences.Set(EditFretboardPalettePreviewNumberOfStringsKey, value); }

        public int SelectedFretboardPatternId { get => Preferences.Get(SelectedFretboardPatternIdKey, 0); set => Preferences.Set(SelectedFretboardPatternIdKey, value); }

        public int SelectedFretboardPatternLocationOffsetIndex { get => Preferences.Get(SelectedFretboardPatternLocationOffsetIndexKey, 0); set => Preferences.Set(SelectedFretboardPatternLocationOffsetIndexKey, value); }

        public int LastSelectedFretboardPatternId { get => Preferences.Get(LastSelectedFretboardPatternIdKey, 0); set => Preferences.Set(LastSelectedFretboardPatternIdKey, value); }

        public int LastSelectedFretboardPatternLocationOffsetIndex { get => Preferences.Get(LastSelectedFretboardPatternLocationOffsetIndexKey, 0); set => Preferences.Set(LastSelectedFretboardPatternLocationOffsetIndexKey, value); }

        public bool IsLocationBaseOrderWhilePatternSwitch
        {
            get => Preferences.Get(IsLocationBaseOrderWhilePatternSwitchKey, true);
            set => Preferences.Set(IsLocationBaseOrderWhilePatternSwitchKey, value);
        }

        public float OutsidePatternMarkerBlendWithFretboardColor
        {
            get => Preferences.Get(OutsidePatternMarkerBlendWithFretboardColorKey, 0.3f);
            set => Preferences.Set(OutsidePatternMarkerBlendWithFretboardColorKey, value);
        }

        public int ScopedPatternGroupId { get => Preferences.Get(ScopedPatternGroupIdKey, 0); set => Preferences.Set(ScopedPatternGroupIdKey, value); }

        public bool IsMutedStringIndicatorEnabled
        {
            get => Preferences.Get(IsMutedStringIndicatorEnabledKey, true);
            set => Preferences.Set(IsMutedStringIndicatorEnabledKey, value);
        }

        public bool IsBarreIndicatorEnabled
        {
            get => Preferences.Get(IsBarreIndicatorEnabledKey, true);
            set => Preferences.Set(IsBarreIndicatorEnabledKey, value);
        }

        public bool ShowPatternOutsideNotes
        {
            get => Preferences.Get(ShowPatternOutsideNotesKey, true);
            set => Preferences.Set(ShowPatternOutsideNotesKey, value);
        }

        public bool ShowPatternOutsideOverlaidChordBadges
        {
            get => Preferences.Get(ShowPatternOutsideOverlaidChordBadgesKey, true);
            set => Preferences.Set(ShowPatternOutsideOverlaidChordBadgesKey, value);
        }

        public bool AutoscrollToSelectedPattern
        {
            get => Preferences.Get(AutoscrollToSelectedPatternKey, true);
            set => Preferences.Set(AutoscrollToSelectedPatternKey, value);
        }

        public bool ShowFretboardFretNumbers
        {
            get => Preferences.Get(ShowFretboardFretNumbersKey, true);
            set => Preferences.Set(ShowFretboardFretNumbersKey, value);
        }

        public bool IsFretsDistanceEven
        {
            get => Preferences.Get(IsFretsDistanceEvenKey, true);
            set => Preferences.Set(IsFretsDistanceEvenKey, value);
        }

        public int HalfStringFret { get => Preferences.Get(HalfStringFretKey, 20); set => Preferences.Set(HalfStringFretKey, value); }

        public IntervalEquivalentType AddScaleIntervalEquivalentType
        {
            get => (IntervalEquivalentType)Preferences.Get(AddScaleIntervalEquivalentTypeKey, (int)IntervalEquivalentType.None);
            set => Preferences.Set(AddScaleIntervalEquivalentTypeKey, (int)value);
        }

        public IntervalEquivalentType IntervalsTypeSettingsIntervalEquivalentType
        {
            get => (IntervalEquivalentType)Preferences.Get(IntervalsTypeSettingsIntervalEquivalentTypeKey, (int)IntervalEquivalentType.None);
            set => Preferences.Set(IntervalsTypeSettingsIntervalEquivalentTypeKey, (int)value);
        }

        /// <summary>
        /// Flag per chord system, stored under the key built from the template. "MINOR" reads
        /// "OverrideNoteColorWhenMINORChordKey". Names are used exactly as given, so "minor" and
        /// "MINOR" are separate keys. The default is false.
        /// </summary>
        public bool ShouldOverrideNoteColorWhenChord(string chordSystemName)
            => Preferences.Get(string.Format(OverrideNoteColorWhenChordKey, chordSystemName), false);

        public void SetShouldOverrideNoteColorWhenChord(string chordSystemName, bool value)
            => Preferences.Set(string.Format(OverrideNoteColorWhenChordKey, chordSystemName), value);

        /// <summary>
        /// When no colour is stored for this chord, the hex text comes from
        /// GetOverrideNoteColorWhenChordDefaultColor for the same name. This value is not cached.
        /// </summary>
        public Color GetOverrideNoteColorWhenChord(string chordSystemName)
            => Color.FromArgb(Preferences.Get(string.Format(OverrideNoteColorWhenChordColorKey, chordSystemName), GetOverrideNoteColorWhenChordDefaultColor(chordSystemName)));

        /// <summary>
        /// Stores with alpha, using the same per-chord key that the getter reads.
        /// </summary>
        public void SetOverrideNoteColorWhenChord(string chordSystemName, Color color)
            => Preferences.Set(string.Format(OverrideNoteColorWhenChordColorKey, chordSystemName), color.ToArgbHex(true));

        /// <summary>
        /// Matches exact, case-sensitive names. Any other name, including null, falls through to
        /// "#000000", as do CUSTOM1 and any chord added later without an entry here.
        /// </summary>
        private string GetOverrideNoteColorWhenChordDefaultColor(string chordSystemName) => chordSystemName switch
        {
            "MAJOR" => "#EF629E",
            "MINOR" => "#2D85C5",
            "DIMINISHED" => "#354581",
            "AUGMENTED" => "#AD1D52",
            "SUS2" => "#188E80",
            "SUS4" => "#0D4C42",
            "LYDIAN" => "#00AEC1",
            "PHRYGIAN" => "#C4791D",
            "CUSTOM1" => "#000000",
            "CUSTOM2" => "#53585B",
            "CUSTOM3" => "#724821",
            _ => "#000000"
        };

        /// <summary>
        /// Reads the intervals of a chord system's colour override, moving data from the older
        /// per-chord key first if that key still exists.
        /// </summary>
        public IEnumerable<IntervalWithEnharmonic> GetOverrideNoteColorChordIntervals(string systemName)
        {
            string valueKey = string.Format(OverrideNoteColorChordIntervalsKey, systemName);
            string valueKeyWithEnharmonic = string.Format(OverrideNoteColorChordIntervalsWithEnharmonicKey, systemName);

            // The legacy key's presence triggers a one-time move: read it, remove it, convert it,
            // store the result under the WithEnharmonic key and return it.
            if (Preferences.ContainsKey(valueKey))
            {
                var serialized = Preferences.Get(valueKey, string.Empty);
                // Removed right after reading, so this branch runs once per legacy value.
                Preferences.Remove(valueKey);
                // An empty legacy value returns an empty array and writes nothing to the new key.
                // Later reads then find that key missing and return an empty list.
                if (string.IsNullOrEmpty(serialized))
                    return Array.Empty<IntervalWithEnharmonic>();
                // For example, "0 7" becomes IntervalOffset 0 and 7, each mapped through
                // ToIntervalWithEnharmonic. ToList materializes the list so the same items are
                // serialized and returned.
                var migrated = serialized.Split(' ').Select(x => (IntervalOffset)int.Parse(x)).Select(x => x.ToIntervalWithEnharmonic()).ToList();
                Preferences.Set(valueKeyWithEnharmonic, migrated.Serialize());
                return migrated;
            }

            // The normal path once no legacy key is left.
            var migratedSerialized = Preferences.Get(valueKeyWithEnharmonic, string.Empty);
            if (!string.IsNullOrEmpty(migratedSerialized))
                return migratedSerialized.DeserializeIntervalsWithEnharmonics();

            // A missing or empty value under the new key returns a new empty List, not the empty
            // array that the legacy branch returns.
            return new List<IntervalWithEnharmonic>();
        }

        /// <summary>
        /// Removes the legacy key first, so a later get does not run the migration and replace
        /// these intervals with older ones.
        /// </summary>
        public void SetOverrideNoteColorChordIntervals(string systemName, IEnumerable<IntervalWithEnharmonic> intervals)
        {
            string valueKey = string.Format(OverrideNoteColorChordIntervalsKey, systemName);
            if (Preferences.ContainsKey(valueKey))
                Preferences.Remove(valueKey);
            // Only the WithEnharmonic key is written. The legacy format is never produced again.
            Preferences.Set(string.Format(OverrideNoteColorChordIntervalsWithEnharmonicKey, systemName), intervals.Serialize());
        }

        public bool OverrideNoteTextColorWhenTriad
        {
            get => Preferences.Get(OverrideNoteTextColorWhenTriadKey, true);
            set => Preferences.Set(OverrideNoteTextColorWhenTriadKey, value);
        }

        public Color OverrideNoteTextColorWhenTriadColor
        {
            // Uses the shared cache helper, passing the field by ref, with "#FFFFFF" as the
            // default.
            get => GetColorUsingCache(ref _overrideNoteTextColorWhenTriadColorCache, OverrideNoteTextColorWhenTriadColorKey, "#FFFFFF");
            // Clears the same field through the helper before storing hex text with alpha.
            set => SetColorClearingCache(ref _overrideNoteTextColorWhenTriadColorCache, OverrideNoteTextColorWhenTriadColorKey, value);
        }

        public bool ShowScaleIntervals
        {
            get => Preferences.Get(ShowScaleIntervalsKey, true);
            set => Preferences.Set(ShowScaleIntervalsKey, value);
        }

        public bool ShowScaleIntervalsOnScaleDegreeScales
        {
            get => Preferences.Get(ShowScaleIntervalsOnScaleDegreeScalesKey, false);
            set => Preferences.Set(ShowScaleIntervalsOnScaleDegreeScalesKey, value);
        }

        public bool ScalesMigrated { get => Preferences.Get(ScalesMigratedKey, false); set => Preferences.Set(ScalesMigratedKey, value); }

        public bool TuningsMigrated { get => Preferences.Get(TuningsMigratedKey, false); set => Preferences.Set(TuningsMigratedKey, value); }

        public bool ScalePalettesMigrated { get => Preferences.Get(ScalePalettesMigratedKey, false); set => Preferences.Set(ScalePalettesMigratedKey, value); }

        public bool FretboardPalettesMigrated { get => Preferences.Get(FretboardPalettesMigratedKey, false); set => Preferences.Set(FretboardPalettesMigratedKey, value); }

        public bool FretboardPatternsMigrated { get => Preferences.Get(FretboardPatternsMigratedKey, false); set => Preferences.Set(FretboardPatternsMigratedKey, value); }

        public bool FocusSelectionMigrated { get => Preferences.Get(FocusSelectionMigratedKey, false); set => Preferences.Set(FocusSelectionMigratedKey, value); }

        /// <summary>
        /// Note names stored as space-separated text, cached after the first parse.
        /// </summary>
        public IEnumerable<NoteWithEnharmonic> StaticNotes
        {
            // The first read parses either the stored text or DefaultStaticNotes, so a missing key
            // yields the twelve default notes.
            get => _staticNotesCache ?? (_staticNotesCache = Preferences.Get(StaticNotesKey, DefaultStaticNotes).DeserializeNotesWithEnharmonics());
            set
            {
                _staticNotesCache = null;
                Preferences.Set(StaticNotesKey, value.Serialize());
            }
        }

        /// <summary>
        /// Returns the raw default text, not a parsed list.
        /// </summary>
        public string StaticNotesDefault => DefaultStaticNotes;

        public IEnumerable<IntervalWithEnharmonic> StaticIntervals
        {
            // Same cached pattern as StaticNotes, using DefaultStaticIntervals when nothing is
            // stored.
            get => _staticIntervalsCache ?? (_staticIntervalsCache = Preferences.Get(StaticIntervalsKey, DefaultStaticIntervals).DeserializeIntervalsWithEnharmonics());
            set
            {
                _staticIntervalsCache = null;
                Preferences.Set(StaticIntervalsKey, value.Serialize());
            }
        }

        public string StaticIntervalsDefault => DefaultStaticIntervals;

        public bool IsCorrectIntervalsEnharmonics
        {
            get => Preferences.Get(IsCorrectIntervalsEnharmonicsKey, true);
            set => Preferences.Set(IsCorrectIntervalsEnharmonicsKey, value);
        }

        public bool IsCorrectNotesEnharmonics
        {
            get => Preferences.Get(IsCorrectNotesEnharmonicsKey, true);
            set => Preferences.Set(IsCorrectNotesEnharmonicsKey, value);
        }

        /// <summary>
        /// The metronome defaults to 60 bpm and 4 beats.
        /// </summary>
        public int MetronomeBpm { get => Preferences.Get(MetronomeBpmKey, 60); set => Preferences.Set(MetronomeBpmKey, value); }

        public MetronomeBeepSoundType MetronomeBeepSoundType { get => (MetronomeBeepSoundType)Preferences.Get(MetronomeBeepSoundTypeKey, (int)MetronomeBeepSoundType.LogicProMarimba); set => Preferences.Set(MetronomeBeepSoundTypeKey, (int)value); }

        public MetronomeBeatSubdivisionType MetronomeBeatSubdivisionType { get => (MetronomeBeatSubdivisionType)Preferences.Get(MetronomeBeatSubdivisionTypeKey, (int)MetronomeBeatSubdivisionType.Single); set => Preferences.Set(MetronomeBeatSubdivisionTypeKey, (int)value); }

        public int MetronomeNumberOfBeats { get => Preferences.Get(MetronomeNumberOfBeatsKey, 4); set => Preferences.Set(MetronomeNumberOfBeatsKey, value); }

        /// <summary>
        /// Not cached: each read deserializes the JSON into a new array. Changing an element of the
        /// returned array is not saved until the array is assigned back through the setter.
        /// </summary>
        public MetronomeBeatAccentType[] MetronomeBeatsAccents { get => (Preferences.Get(MetronomeBeatsAccentsKey, DefaultMetronomeBeatsAccents)).FromJson<MetronomeBeatAccentType[]>(); set => Preferences.Set(MetronomeBeatsAccentsKey, value.ToJson()); }

        public bool StopMetronomeWhenLeavingApp { get => Preferences.Get(StopMetronomeWhenLeavingAppKey, false); set => Preferences.Set(StopMetronomeWhenLeavingAppKey, value); }

        /// <summary>
        /// The swipe tempos default to 1200 for chord strums and 240 for notes played in sequence.
        /// </summary>
        public int SwipeChordStrumBpm { get => Preferences.Get(SwipeChordStrumBpmKey, 1200); set => Preferences.Set(SwipeChordStrumBpmKey, value); }

        public int SwipePlayNotesSequentiallyBpm { get => Preferences.Get(SwipePlayNotesSequentiallyBpmKey, 240); set => Preferences.Set(SwipePlayNotesSequentiallyBpmKey, value); }

        public ScaleSearchType ScaleSearchType { get => (ScaleSearchType)Preferences.Get(ScaleSearchTypeKey, (int)ScaleSearchType.Name); set => Preferences.Set(ScaleSearchTypeKey, (int)value); }

        public bool IsScaleSearchApplied { get => Preferences.Get(IsScaleSearchAppliedKey, false); set => Preferences.Set(IsScaleSearchAppliedKey, value); }

        public string ScaleSearchByNameText { get => Preferences.Get(ScaleSearchByNameTextKey, string.Empty); set => Preferences.Set(ScaleSearchByNameTextKey, value); }

        public IEnumerable<IntervalOffset> ScaleSearchByIntervalsSelectedIntervalOffsets
        {
            // With nothing stored, the empty string is passed to DeserializeIntervalOffsets. Any
            // non-null result is cached; a null result is not kept and is computed again on the
            // next read.
            get => _scaleSearchByIntervalsSelectedIntervalOffsetsCache ?? (_scaleSearchByIntervalsSelectedIntervalOffsetsCache =
                Preferences.Get(ScaleSearchByIntervalsSelectedIntervalOffsetsKey, string.Empty).DeserializeIntervalOffsets());
            set
            {
                _scaleSearchByIntervalsSelectedIntervalOffsetsCache = null;
                Preferences.Set(ScaleSearchByIntervalsSelectedIntervalOffsetsKey, value.Serialize());
            }
        }

        public IEnumerable<IntervalWithEnharmonic> ScaleSearchByExactIntervalsSelectedIntervals
        {
            // Same lazy pattern with DeserializeIntervalsWithEnharmonics and an empty default.
            get => _scaleSearchByExactIntervalsSelectedIntervalsCache ?? (_scaleSearchByExactIntervalsSelectedIntervalsCache =
                Preferences.Get(ScaleSearchByExactIntervalsSelectedIntervalsKey, string.Empty).DeserializeIntervalsWithEnharmonics());
            set
            {
                _scaleSearchByExactIntervalsSelectedIntervalsCache = null;
                Preferences.Set(ScaleSearchByExactIntervalsSelectedIntervalsKey, value.Serialize());
            }
        }

        public IEnumerable<NoteOffset> ScaleSearchByNotesSelectedNoteOffsets
        {
            // Same lazy pattern with DeserializeNoteOffsets and an empty default.
            get => _scaleSearchByNotesSelectedNoteOffsetsCache ?? (_scaleSearchByNotesSelectedNoteOffsetsCache =
                Preferences.Get(ScaleSearchByNotesSelectedNoteOffsetsKey, string.Empty).DeserializeNoteOffsets());
            set
            {
                _scaleSearchByNotesSelectedNoteOffsetsCache = null;
                Preferences.Set(ScaleSearchByNotesSelectedNoteOffsetsKey, value.Serialize());
            }
        }

        public bool ScaleSearchByNotesCanHaveMoreNotes
        {
            get => Preferences.Get(ScaleSearchByNotesCanHaveMoreNotesKey, true);
            set => Preferences.Set(ScaleSearchByNotesCanHaveMoreNotesKey, value);
        }

        /// <summary>
        /// The melody trainer notes are not cached and have no migration. Each read parses the text
        /// again, with defaults "C3" for the root, "C3" for the range start and "C4" for the range
        /// end.
        /// </summary>
        public NoteWithEnharmonicAndOctave MelodyTrainerRootNote
        {
            get => Preferences.Get(MelodyTrainerRootNoteKey, "C3").ToNoteWithEnharmonicAndOctave();
            set => Preferences.Set(MelodyTrainerRootNoteKey, value.SerializeWithOctave());
        }

        public NoteWithEnharmonicAndOctave MelodyTrainerNoteRangeStart
        {
            get => Preferences.Get(MelodyTrainerNoteRangeStartKey, "C3").ToNoteWithEnharmonicAndOctave();
            set => Preferences.Set(MelodyTrainerNoteRangeStartKey, value.SerializeWithOctave());
        }

        public NoteWithEnharmonicAndOctave MelodyTrainerNoteRangeEnd
        {
            get => Preferences.Get(MelodyTrainerNoteRangeEndKey, "C4").ToNoteWithEnharmonicAndOctave();
            set => Preferences.Set(MelodyTrainerNoteRangeEndKey, value.SerializeWithOctave());
        }

        public IEnumerable<IntervalWithEnharmonic> TrainerSelectedIntervalsExclusiveByOffset
        {
            // Cached like StaticIntervals. A missing key parses "1 2 3 4 5 6 7".
            get => _trainerSelectedIntervalsExclusiveByOffsetCache ?? (_trainerSelectedIntervalsExclusiveByOffsetCache =
                Preferences.Get(TrainerSelectedIntervalsExclusiveByOffsetKey, DefaultTrainerSelectedIntervalsExclusiveByOffset).DeserializeIntervalsWithEnharmonics());
            set
            {
                _trainerSelectedIntervalsExclusiveByOffsetCache = null;
                Preferences.Set(TrainerSelectedIntervalsExclusiveByOffsetKey, value.Serialize());
            }
        }

        public int TrainerNumberOfNotes { get => Preferences.Get(TrainerNumberOfNotesKey, 5); set => Preferences.Set(TrainerNumberOfNotesKey, value); }

        public bool IsMelodyTrainerRandomRhythm { get => Preferences.Get(IsMelodyTrainerRandomRhythmKey, false); set => Preferences.Set(IsMelodyTrainerRandomRhythmKey, value); }

        public bool IsTrainerRandomRoot { get => Preferences.Get(IsTrainerRandomRootKey, false); set => Preferences.Set(IsTrainerRandomRootKey, value); }

        public bool IsTrainerStartOnRoot { get => Preferences.Get(IsTrainerStartOnRootKey, false); set => Preferences.Set(IsTrainerStartOnRootKey, value); }

        public bool IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectly
        {
            get => Preferences.Get(IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectlyKey, true);
            set => Preferences.Set(IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectlyKey, value);
        }

        public bool IsMelodyTrainerReplayEnabled
        {
            get => Preferences.Get(IsMelodyTrainerReplayEnabledKey, true);
            set => Preferences.Set(IsMelodyTrainerReplayEnabledKey, value);
        }

        public int MelodyTrainerBpm { get => Preferences.Get(MelodyTrainerBpmKey, 100); set => Preferences.Set(MelodyTrainerBpmKey, value); }

        /// <summary>
        /// Until something is stored, the last grant date reads as DateTime.MinValue and the count
        /// of demo melodies left reads as 0.
        /// </summary>
        public DateTime MelodyTrainerLastDateDemoMelodiesGranted { get => Preferences.Get(MelodyTrainerLastDateDemoMelodiesGrantedKey, DateTime.MinValue); set => Preferences.Set(MelodyTrainerLastDateDemoMelodiesGrantedKey, value); }

        public int MelodyTrainerNumberOfDemoMelodiesLeft { get => Preferences.Get(MelodyTrainerNumberOfDemoMelodiesLeftKey, 0); set => Preferences.Set(MelodyTrainerNumberOfDemoMelodiesLeftKey, value); }

        public string MelodyTrainerMelodyScaleName { get => Preferences.Get(MelodyTrainerMelodyScaleNameKey, DefaultMelodyTrainerMelodyScaleName); set => Preferences.Set(MelodyTrainerMelodyScaleNameKey, value); }

        public MelodyTrainerAdditionalLabelType MelodyTrainerAdditionalLabelType { get => (MelodyTrainerAdditionalLabelType)Preferences.Get(MelodyTrainerAdditionalLabelTypeKey, (int)MelodyTrainerAdditionalLabelType.None); set => Preferences.Set(MelodyTrainerAdditionalLabelTypeKey, (int)value); }

        public RomanNumeralsChordProgressionType TrainerChordProgressionType { get => (RomanNumeralsChordProgressionType)Preferences.Get(TrainerChordProgressionTypeKey, (int)RomanNumeralsChordProgressionType.MajorTonicChord); set => Preferences.Set(TrainerChordProgressionTypeKey, (int)value); }

        public bool IsCustomPatternGroupOnTop { get => Preferences.Get(IsCustomPatternGroupOnTopKey, false); set => Preferences.Set(IsCustomPatternGroupOnTopKey, value); }

        public NoteWithEnharmonic TrainerScaleKey
        {
            // Kept separately from Key with its own cache and stored default "E", so changing one
            // does not change the other.
            get => _trainerScaleKeyCache ?? (_trainerScaleKeyCache = Preferences.Get(TrainerScaleKeyKey, "E").ToNoteWithEnharmonic());
            set { _trainerScaleKeyCache = null; Preferences.Set(TrainerScaleKeyKey, value.Serialize()); }
        }

        public int TrainerScaleId { get => Preferences.Get(TrainerScaleIdKey, 0); set => Preferences.Set(TrainerScaleIdKey, value); }


        /// <summary>
        /// Removes every preference in the app's default store, not only the keys listed here.
        /// In-memory caches are reset too, so cached properties read their defaults again.
        /// </summary>
        public void Clear()
        {
            // Clears the whole store first. The legacy keys go too, so no migration branch runs
            // afterwards and each property returns its default until it is set again.
            Preferences.Clear();
            _keyNoteCache = null;
            _highlightedIntervalsCache = null;
            _highlightedIntervalColorCache = null;
            _focusedFreLocationsCache = null;
            _customChordNoteHighlightColorCache = null;
            _customChordHighlightBadgeBorderColorCache = null;
            _customChordHighlightBadgeBackgroundColorCache = null;
            _customChordHighlightBadgeTextColorCache = null;
            _overrideNoteTextColorWhenTriadColorCache = null;
            _staticNotesCache = null;
            _staticIntervalsCache = null;
            _trainerKeyNoteCache = null;
            _trainerNoteRangeStartCache = null;
            _trainerNoteRangeEndCache = null;
            _scaleSearchByIntervalsSelectedIntervalOffsetsCache = null;
            _scaleSearchByExactIntervalsSelectedIntervalsCache = null;
            _trainerSelectedIntervalsExclusiveByOffsetCache = null;
            _scaleSearchByNotesSelectedNoteOffsetsCache = null;
            _trainerScaleKeyCache = null;
        }

        #endregion

        #region Zoom

        /// <summary>
        /// Returns the fretboard zoom for a string count. Six strings, for example, read index 5 of
        /// the padded list.
        /// </summary>
        public double GetZoomForNumberOfStrings(int numberOfStrings)
        {
            // Throws ArgumentOutOfRangeException for counts outside 1 to MaxNumberOfStrings before
            // the list is read, so the index below is inside the padded list.
            ValidateNumberOfStrings(numberOfStrings);

            var zoom = GetZoom();
            return zoom[numberOfStrings - 1];
        }

        /// <summary>
        /// Reads the whole list, changes one entry and writes the whole list back. Any padding
        /// GetZoom added is saved as well.
        /// </summary>
        public void SetZoomForNumberOfStrings(int numberOfStrings, double zoom)
        {
            ValidateNumberOfStrings(numberOfStrings);

            var zoomToUpdate = GetZoom();
            zoomToUpdate[numberOfStrings - 1] = zoom;
            Preferences.Set(ZoomKey, zoomToUpdate.ToJson());
        }

        /// <summary>
        /// Sets every entry to 1, including entries past MaxNumberOfStrings in a longer stored
        /// list, and saves the result.
        /// </summary>
        public void ResetZoom()
        {
            var zoomToUpdate = GetZoom();

            for (var i = 0; i < zoomToUpdate.Count; i++)
            {
                zoomToUpdate[i] = 1d;
            }

            Preferences.Set(ZoomKey, zoomToUpdate.ToJson());
        }

        /// <summary>
        /// Loads the fretboard zoom list, using DefaultZoom when nothing is stored.
        /// </summary>
        private List<double> GetZoom()
        {
            var serializedZoom = Preferences.Get(ZoomKey, DefaultZoom);
            var deserializedZoom = serializedZoom.FromJson<List<double>>();

            // For example, a stored list of 6 values gives 14 - 6 = 8, so eight 1s are appended
            // and the list holds 14 entries. A list of 14 or more gives zero or less and is
            // returned unchanged.
            var numberOfElementsToInsert = MaxNumberOfStrings - deserializedZoom.Count;
            if (numberOfElementsToInsert > 0)
            {
                // List has incorrect size, insert required amount of elements with value 1
                for (var i = 0; i < numberOfElementsToInsert; i++)
                {
                    deserializedZoom.Add(1d);
                }
            }

            // Returns a newly deserialized list. Changes a caller makes to it are saved only when
            // written back, as SetZoomForNumberOfStrings and ResetZoom do.
            return deserializedZoom;
        }

        private void ValidateNumberOfStrings(int numberOfStrings)
        {
            // The accepted range is inclusive at both ends, 1 to MaxNumberOfStrings, which maps to
            // list indices 0 to MaxNumberOfStrings - 1.
            if (numberOfStrings < 1 || numberOfStrings > MaxNumberOfStrings)
                throw new ArgumentOutOfRangeException($"Number of strings should be in the range 1 - {MaxNumberOfStrings}");
        }

        #endregion

        #region Trainer Zoom

        /// <summary>
        /// Mirrors the fretboard zoom under TrainerZoomKey, so the trainer and the fretboard keep
        /// separate zoom values for the same string count.
        /// </summary>
        public double GetTrainerZoomForNumberOfStrings(int numberOfStrings)
        {
            ValidateNumberOfStrings(numberOfStrings);

            var zoom = GetTrainerZoom();
            return zoom[numberOfStrings - 1];
        }

        /// <summary>
        /// Validates, updates one entry and saves the whole trainer list, the same way
        /// SetZoomForNumberOfStrings does.
        /// </summary>
        public void SetTrainerZoomForNumberOfStrings(int numberOfStrings, double zoom)
        {
            ValidateNumberOfStrings(numberOfStrings);

            var zoomToUpdate = GetTrainerZoom();
            zoomToUpdate[numberOfStrings - 1] = zoom;
            Preferences.Set(TrainerZoomKey, zoomToUpdate.ToJson());
        }

        /// <summary>
        /// Resets every trainer zoom entry to 1 without touching the fretboard zoom list.
        /// </summary>
        public void ResetTrainerZoom()
        {
            var zoomToUpdate = GetTrainerZoom();

            for (var i = 0; i < zoomToUpdate.Count; i++)
            {
                zoomToUpdate[i] = 1d;
            }

            Preferences.Set(TrainerZoomKey, zoomToUpdate.ToJson());
        }

        /// <summary>
        /// Same as GetZoom except for the key, and uses the same DefaultZoom and padding to
        /// MaxNumberOfStrings.
        /// </summary>
        private List<double> GetTrainerZoom()
        {
            var serializedZoom = Preferences.Get(TrainerZoomKey, DefaultZoom);
            var deserializedZoom = serializedZoom.FromJson<List<double>>();

            var numberOfElementsToInsert = MaxNumberOfStrings - deserializedZoom.Count;
            if (numberOfElementsToInsert > 0)
            {
                // List has incorrect size, insert required amount of elements with value 1
                for (var i = 0; i < numberOfElementsToInsert; i++)
                {
                    deserializedZoom.Add(1d);
                }
            }

            return deserializedZoom;
        }

        /// <summary>
        /// Takes the cache field by ref so it can fill the caller's own field. A later call with
        /// the same field returns the parsed colour without reading Preferences again.
        /// </summary>
        private Color GetColorUsingCache(ref Color cache, string key, string defaultValue)
        {
            if (cache != null) return cache;
            // Parses the stored hex text, or defaultValue when the key is missing, and stores the
            // result through the ref.
            cache = Color.FromArgb(Preferences.Get(key, defaultValue));
            return cache;
        }

        /// <summary>
        /// Resets the caller's cache field through the ref before storing the colour as hex text
        /// with alpha, so the next GetColorUsingCache call reads it again.
        /// </summary>
        private void SetColorClearingCache(ref Color cache, string key, Color value)
        {
            cache = null;
            Preferences.Set(key, value.ToArgbHex(true));
        }

        #endregion
    }
}
