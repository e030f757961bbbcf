/*
 * Defines the string keys used for analytics, split into parameter names and event names, plus one
 * helper that builds a parameter name at run time. Each constant is initialized with nameof of
 * itself, so its value is exactly its identifier text: Screen holds "Screen" and RateApp holds
 * "RateApp". C# identifiers in one class must all differ, so no two constants here share a value,
 * even across the parameter and event groups. Renaming a constant also changes the string it
 * carries, so any stored or reported data keyed by the old name no longer matches.
 */
namespace GuitarFretboard.Analytics;

/// <summary>
/// The class is static and holds only const fields and one pure method, so it has no state and no
/// initialization order. Const values are copied into the code that uses them when that code is
/// compiled, so callers in other assemblies pick up a changed value only after they are rebuilt.
/// </summary>
public static class AnalyticsEvents
{
	//Parmeters
	public const string Screen = nameof(Screen);
	public const string Action = nameof(Action);
	public const string NoteMarkerType = nameof(NoteMarkerType);
	public const string IsGhostNotes = nameof(IsGhostNotes);
	public const string IsLocked = nameof(IsLocked);
	public const string IsTrainerSoundEnabled = nameof(IsTrainerSoundEnabled);
	public const string IsEarTrainerQuestionReplayEnabled = nameof(IsEarTrainerQuestionReplayEnabled);
	public const string KeepScreenOn = nameof(KeepScreenOn);
	public const string NoteMarkerShape = nameof(NoteMarkerShape);
	public const string IsLefty = nameof(IsLefty);
	public const string ScaleSelected = nameof(ScaleSelected);
	public const string HighlightScaleDegreeChord = nameof(HighlightScaleDegreeChord);
	public const string ScaleAddedOrEdited = nameof(ScaleAddedOrEdited);
	public const string TuningSelected = nameof(TuningSelected);
	public const string TuningAddedOrEdited = nameof(TuningAddedOrEdited);
	/// <summary>
	/// SystemScalePaletteSelected and SystemFretboardPaletteSelected differ from the event keys
	/// ScalePaletteSelected and FretboardPaletteSelected further down. An exact match on one does
	/// not match the other, but a substring search for "ScalePaletteSelected" finds both.
	/// </summary>
	public const string SystemScalePaletteSelected = nameof(SystemScalePaletteSelected);
	public const string SystemFretboardPaletteSelected = nameof(SystemFretboardPaletteSelected);
	public const string IsHighlightChordNote = nameof(IsHighlightChordNote);
	public const string IsHighlightChordBadgeBorderEnabled = nameof(IsHighlightChordBadgeBorderEnabled);
	public const string ChordHighlightNoteBadgeShape = nameof(ChordHighlightNoteBadgeShape);
	public const string ChordHighlightBadgeHorizontalPosition = nameof(ChordHighlightBadgeHorizontalPosition);
	public const string ChordHighlightBadgeVerticalPosition = nameof(ChordHighlightBadgeVerticalPosition);
	public const string IsCustomChordNoteHighlightColor = nameof(IsCustomChordNoteHighlightColor);
	public const string IsCustomChordHighlightBadgeBackgroundColor = nameof(IsCustomChordHighlightBadgeBackgroundColor);
	public const string IsCustomChordHighlightBadgeTextColor = nameof(IsCustomChordHighlightBadgeTextColor);
	public const string IsCustomChordHighlightBadgeBorderColor = nameof(IsCustomChordHighlightBadgeBorderColor);
	public const string IsFretboardZoomEnabled = nameof(IsFretboardZoomEnabled);
	public const string IsPlayBySwipeEnabled = nameof(IsPlayBySwipeEnabled);
	public const string IsNoteSoundEnabled = nameof(IsNoteSoundEnabled);
	public const string ShowTuningOctaves = nameof(ShowTuningOctaves);
	public const string ThemeSelected = nameof(ThemeSelected);
	public const string FocusSelectionTool = nameof(FocusSelectionTool);
	public const string SnapshotArea = nameof(SnapshotArea);
	public const string TrainerGame = nameof(TrainerGame);
	/// <summary>
	/// The trainer settings use two prefixes. Trainer keys appear to be shared settings, while
	/// MelodyTrainer keys are separate strings that never equal their Trainer counterparts.
	/// </summary>
	public const string TrainerNextQuestionOnlyOnCorrectAnswer = nameof(TrainerNextQuestionOnlyOnCorrectAnswer);
	public const string TrainerFretRange = nameof(TrainerFretRange);
	public const string TrainerStringRange = nameof(TrainerStringRange);
	public const string TrainerScale = nameof(TrainerScale);
	public const string TrainerScaleKey = nameof(TrainerScaleKey);
	public const string TrainerNotesToTrain = nameof(TrainerNotesToTrain);
	public const string TrainerIntervalsToTrain = nameof(TrainerIntervalsToTrain);
	public const string TrainerNoteRange = nameof(TrainerNoteRange);
	public const string TrainerRootNote = nameof(TrainerRootNote);
	/// <summary>
	/// This is one combined key. It is not derived from TrainerNoteRange and TrainerRootNote, so
	/// data recorded under it stays apart from data under those two keys.
	/// </summary>
	public const string MelodyTrainerNoteRangeAndRootNote = nameof(MelodyTrainerNoteRangeAndRootNote);
	public const string TrainerIntervalDirection = nameof(TrainerIntervalDirection);
	public const string FretboardInlaysType = nameof(FretboardInlaysType);
	/// <summary>
	/// FavoriteAdded sits in the parameter group, while FavoriteRemoved, FavoriteMoveUp and
	/// FavoriteMoveDown sit with the events. The grouping here therefore does not by itself tell
	/// how a key is used.
	/// </summary>
	public const string FavoriteAdded = nameof(FavoriteAdded);
	public const string FocusKeyChangeAction = nameof(FocusKeyChangeAction);
	public const string IsMelodyTrainerReplayEnabled = nameof(IsMelodyTrainerReplayEnabled);
	public const string NumberOfFrets = nameof(NumberOfFrets);
	/// <summary>
	/// This fixed key covers triads only. The per-chord color keys are not listed here because
	/// GetOverrideNoteColorWhenChord builds them at run time, so a search for those keys among
	/// these constants will not find them.
	/// </summary>
	public const string OverrideNoteTextColorWhenTriad = nameof(OverrideNoteTextColorWhenTriad);
	public const string ShowScaleIntervals = nameof(ShowScaleIntervals);
	public const string ShowScaleIntervalsOnScaleDegreeScales = nameof(ShowScaleIntervalsOnScaleDegreeScales);
	public const string IsLocationBaseOrderWhilePatternSwitch = nameof(IsLocationBaseOrderWhilePatternSwitch);
	public const string ShowPatternOutsideNotes = nameof(ShowPatternOutsideNotes);
	public const string ShowPatternOutsideOverlaidChordBadges = nameof(ShowPatternOutsideOverlaidChordBadges);
	public const string IsMutedStringIndicatorEnabled = nameof(IsMutedStringIndicatorEnabled);
	public const string IsBarreIndicatorEnabled = nameof(IsBarreIndicatorEnabled);
	public const string AutoscrollToSelectedPattern = nameof(AutoscrollToSelectedPattern);
	public const string SystemPatternSelected = nameof(SystemPatternSelected);
	public const string SystemGroupScopedTo = nameof(SystemGroupScopedTo);
	/// <summary>
	/// These PatternEditor-prefixed keys are separate strings from the unprefixed
	/// IsMutedStringIndicatorEnabled and IsBarreIndicatorEnabled above. The two pairs never
	/// collide.
	/// </summary>
	public const string PatternEditorIsMutedStringIndicatorEnabled = nameof(PatternEditorIsMutedStringIndicatorEnabled);
	public const string PatternEditorIsBarreIndicatorEnabled = nameof(PatternEditorIsBarreIndicatorEnabled);
	public const string ShowFretboardFretNumbers = nameof(ShowFretboardFretNumbers);
	public const string IsFretDistanceEven = nameof(IsFretDistanceEven);
	public const string IsCorrectIntervalsEnharmonics = nameof(IsCorrectIntervalsEnharmonics);
	public const string IsCorrectNotesEnharmonics = nameof(IsCorrectNotesEnharmonics);
	public const string StopMetronomeWhenLeavingApp = nameof(StopMetronomeWhenLeavingApp);
	public const string ScaleSearchType = nameof(ScaleSearchType);
	public const string IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectly = nameof(IsMelodyTrainerNextNoteOnlyWhenCurrentAnsweredCorrectly);
	public const string TrainerNumberOfNotes = nameof(TrainerNumberOfNotes);
	public const string TrainerIntervalsExclusiveByOffset = nameof(TrainerIntervalsExclusiveByOffset);
	public const string MelodyTrainerChordProgression = nameof(MelodyTrainerChordProgression);
	public const string IsTrainerStartOnRoot = nameof(IsTrainerStartOnRoot);
	public const string IsTrainerRandomRoot = nameof(IsTrainerRandomRoot);
	public const string IsMelodyTrainerRandomRhythm = nameof(IsMelodyTrainerRandomRhythm);
	public const string MelodyTrainerAdditionalLabelType = nameof(MelodyTrainerAdditionalLabelType);
	public const string IsCustomPatternGroupOnTop = nameof(IsCustomPatternGroupOnTop);
	/// <summary>
	/// Name and Value name no subject in their text, so a reader can only tell what they refer to
	/// from the event they are sent with.
	/// </summary>
	public const string Name = nameof(Name);
	public const string Value = nameof(Value);
	/// <summary>
	/// OpenedFromScreen is a different key from Screen, so the screen something was opened from and
	/// the current screen can be recorded side by side.
	/// </summary>
	public const string OpenedFromScreen = nameof(OpenedFromScreen);

	//Events
	public const string RestorePurchases = nameof(RestorePurchases);
	public const string FretsFocus = nameof(FretsFocus);
	public const string RequestFeature = nameof(RequestFeature);
	public const string ReportBug = nameof(ReportBug);
	public const string AddScale = nameof(AddScale);
	public const string EditScale = nameof(EditScale);
	public const string RemoveScale = nameof(RemoveScale);
	public const string AddTuning = nameof(AddTuning);
	/// <summary>
	/// The BasedOn variants for tunings, scale palettes and fretboard palettes are separate events
	/// from the plain Add ones. Counting additions therefore means summing both keys.
	/// </summary>
	public const string AddBasedOnExistingTuning = nameof(AddBasedOnExistingTuning);
	public const string EditTuning = nameof(EditTuning);
	public const string RemoveTuning = nameof(RemoveTuning);
	public const string KeepTuningOnStringsNumberSwitch = nameof(KeepTuningOnStringsNumberSwitch);
	public const string SetDefaultTuningOnStringsNumberSwitch = nameof(SetDefaultTuningOnStringsNumberSwitch);
	public const string SetDefaultTuning = nameof(SetDefaultTuning);
	public const string AddScalePalette = nameof(AddScalePalette);
	public const string AddScalePaletteBasedOn = nameof(AddScalePaletteBasedOn);
	public const string RemoveScalePalette = nameof(RemoveScalePalette);
	public const string EditScalePalette = nameof(EditScalePalette);
	public const string ScalePaletteSelected = nameof(ScalePaletteSelected);
	public const string ScalePaletteAddedOrEdited = nameof(ScalePaletteAddedOrEdited);
	public const string AddFretboardPalette = nameof(AddFretboardPalette);
	public const string AddFretboardPaletteBasedOn = nameof(AddFretboardPaletteBasedOn);
	public const string RemoveFretboardPalette = nameof(RemoveFretboardPalette);
	public const string EditFretboardPalette = nameof(EditFretboardPalette);
	public const string FretboardPaletteSelected = nameof(FretboardPaletteSelected);
	public const string FretboardPaletteAddedOrEdited = nameof(FretboardPaletteAddedOrEdited);
	public const string ClearHighlighedIntervals = nameof(ClearHighlighedIntervals);
	public const string ResetZoom = nameof(ResetZoom);
	public const string ClearFocusSelection = nameof(ClearFocusSelection);
	public const string ClearFocus = nameof(ClearFocus);
	public const string MoveFocusSelectionLeft = nameof(MoveFocusSelectionLeft);
	public const string MoveFocusSelectionRight = nameof(MoveFocusSelectionRight);
	public const string FitFocusOnTheScreen = nameof(FitFocusOnTheScreen);
	public const string AddFocusSelection = nameof(AddFocusSelection);
	public const string UpdateFocusSelection = nameof(UpdateFocusSelection);
	public const string DeleteFocusSelection = nameof(DeleteFocusSelection);
	public const string SelectFocusSelection = nameof(SelectFocusSelection);
	public const string TransposeFocusSelectionToCurrentKey = nameof(TransposeFocusSelectionToCurrentKey);
	public const string RateApp = nameof(RateApp);
	public const string FavoriteRemoved = nameof(FavoriteRemoved);
	public const string FavoriteMoveUp = nameof(FavoriteMoveUp);
	public const string FavoriteMoveDown = nameof(FavoriteMoveDown);
	/// <summary>
	/// The purchase flow has three keys for each product. For the lifetime purchase they are
	/// BuyProLifetime, BuyingProLifetimeCancelled and ProLifetimeBought, and the subscription keys
	/// below follow the same pattern.
	/// </summary>
	public const string BuyProLifetime = nameof(BuyProLifetime);
	public const string BuyingProLifetimeCancelled = nameof(BuyingProLifetimeCancelled);
	public const string ProLifetimeBought = nameof(ProLifetimeBought);
	public const string BuySubscription = nameof(BuySubscription);
	public const string BuyingSubscriptionCancelled = nameof(BuyingSubscriptionCancelled);
	public const string SubscriptionBought = nameof(SubscriptionBought);
	/// <summary>
	/// Selecting a pattern is split by source into menu, toolbar, left arrow and right arrow.
	/// Unselecting has only menu and toolbar keys.
	/// </summary>
	public const string PatternSelectedFromMenu = nameof(PatternSelectedFromMenu);
	public const string PatternSelectedFromToolbar = nameof(PatternSelectedFromToolbar);
	public const string PatternSelectedByLeftArrow = nameof(PatternSelectedByLeftArrow);
	public const string PatternSelectedByRightArrow = nameof(PatternSelectedByRightArrow);
	public const string PatternUnselectedFromMenu = nameof(PatternUnselectedFromMenu);
	public const string PatternUnselectedFromToolbar = nameof(PatternUnselectedFromToolbar);
	/// <summary>
	/// These are events, separate from the SystemGroupScopedTo parameter key.
	/// </summary>
	public const string ScopedToGroup = nameof(ScopedToGroup);
	public const string UnscopedFromGroup = nameof(UnscopedFromGroup);
	public const string PatternMenuOpened = nameof(PatternMenuOpened);
	/// <summary>
	/// Closing the pattern menu is split by source, but opening has a single key.
	/// </summary>
	public const string PatternMenuClosedFromToolbar = nameof(PatternMenuClosedFromToolbar);
	public const string PatternMenuClosedFromMenu = nameof(PatternMenuClosedFromMenu);
	public const string PatternAdded = nameof(PatternAdded);
	public const string PatternModified = nameof(PatternModified);
	public const string PatternRenamed = nameof(PatternRenamed);
	public const string PatternRemoved = nameof(PatternRemoved);
	public const string PatternGroupAdded = nameof(PatternGroupAdded);
	public const string PatternGroupRenamed = nameof(PatternGroupRenamed);
	public const string PatternGroupRemoved = nameof(PatternGroupRemoved);

	//Helper methods
	public static string GetOverrideNoteColorWhenChord(string systemName) => $"OverrideNoteColorWhen{systemName}Chord";
}
