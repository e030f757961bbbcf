/*
 * String keys that name each page and popup for navigation. Every key is declared with nameof on
 * its own identifier, so its value is exactly its name: SettingsPage holds the text SettingsPage.
 * Member names in one class must differ, so no two keys can share a value. The keys fall into
 * general pages, trainer pages, naming-settings pages and popups.
 */
namespace GuitarFretboard.Navigation;

public static class NavigationKeys
{
    /// <summary>
    /// Renaming a constant also changes its string. Any code that stores or compares the old text,
    /// rather than referring to the constant, will then stop matching. Because these are const,
    /// their values are compiled into each caller.
    /// </summary>
    public const string NavigationPage = nameof(NavigationPage);
    public const string StartupPage = nameof(StartupPage);
    public const string FretboardPage = nameof(FretboardPage);
    public const string SettingsPage = nameof(SettingsPage);
    /// <summary>
    /// Scales, scale palettes, fretboard palettes and tunings each have a select page paired with
    /// an add-or-edit page.
    /// </summary>
    public const string SelectScalePage = nameof(SelectScalePage);
    public const string AddOrEditScalePage = nameof(AddOrEditScalePage);
    public const string SelectScalePalettePage = nameof(SelectScalePalettePage);
    public const string AddOrEditScalePalettePage = nameof(AddOrEditScalePalettePage);
    public const string SelectFretboardPalettePage = nameof(SelectFretboardPalettePage);
    public const string AddOrEditFretboardPalettePage = nameof(AddOrEditFretboardPalettePage);

    public const string SelectTuningPage = nameof(SelectTuningPage);
    public const string AddOrEditTuningPage = nameof(AddOrEditTuningPage);
    public const string UpgradePage = nameof(UpgradePage);
    public const string InformationPage = nameof(InformationPage);
    public const string FretboardDotsSettingsPage = nameof(FretboardDotsSettingsPage);
    public const string SelectTrainerGamePage = nameof(SelectTrainerGamePage);
    /// <summary>
    /// Fretboard trainer pages, one key per find or identify game, including the guided variants
    /// and the scale notes and scale intervals games.
    /// </summary>
    public const string FretboardTrainerIdentifyNotePage = nameof(FretboardTrainerIdentifyNotePage);
    public const string FretboardTrainerFindNotePage = nameof(FretboardTrainerFindNotePage);
    public const string FretboardTrainerFindAllNotesPage = nameof(FretboardTrainerFindAllNotesPage);
    public const string FretboardTrainerFindAllNotesGuidedByStringPage = nameof(FretboardTrainerFindAllNotesGuidedByStringPage);
    public const string FretboardTrainerFindAllNotesGuidedByFretPage = nameof(FretboardTrainerFindAllNotesGuidedByFretPage);
    public const string FretboardTrainerFindAllNotesStartGuidedByStringPage = nameof(FretboardTrainerFindAllNotesStartGuidedByStringPage);
    public const string FretboardTrainerFindAllNotesStartGuidedByFretPage = nameof(FretboardTrainerFindAllNotesStartGuidedByFretPage);
    public const string FretboardTrainerFindNoteOnFretPage = nameof(FretboardTrainerFindNoteOnFretPage);
    public const string FretboardTrainerFindNoteOnStringPage = nameof(FretboardTrainerFindNoteOnStringPage);
    public const string FretboardTrainerIdentifyIntervalPage = nameof(FretboardTrainerIdentifyIntervalPage);
    public const string FretboardTrainerFindIntervalPage = nameof(FretboardTrainerFindIntervalPage);
    public const string FretboardTrainerFindIntervalOnFretPage = nameof(FretboardTrainerFindIntervalOnFretPage);
    public const string FretboardTrainerFindIntervalOnStringPage = nameof(FretboardTrainerFindIntervalOnStringPage);
    public const string FretboardTrainerFindScaleNotesPage = nameof(FretboardTrainerFindScaleNotesPage);
    public const string FretboardTrainerFindScaleIntervalsPage = nameof(FretboardTrainerFindScaleIntervalsPage);
    /// <summary>
    /// Ear and melody trainer keys do not share one prefix: EarTrainer, EarTrainina, EarTraining
    /// and MelodyTrainer appear as they stand.
    /// </summary>
    public const string EarTrainerIdentifyNotePage = nameof(EarTrainerIdentifyNotePage);
    /// <summary>
    /// EarTraininaIdentifyIntervalPage has this spelling in both its identifier and its value, so
    /// any lookup by text must use the same spelling.
    /// </summary>
    public const string EarTraininaIdentifyIntervalPage = nameof(EarTraininaIdentifyIntervalPage);
    public const string EarTrainingIdentifyIntervalWithFixedRootPage = nameof(EarTrainingIdentifyIntervalWithFixedRootPage);
    public const string MelodyTrainerIntervalRelativeToPreviousNotePage = nameof(MelodyTrainerIntervalRelativeToPreviousNotePage);
    public const string MelodyTrainerIntervalRelativeToRootPage = nameof(MelodyTrainerIntervalRelativeToRootPage);
    public const string MelodyTrainerNotesPage = nameof(MelodyTrainerNotesPage);
    public const string MelodyTrainerDirectionWithIntervalPage = nameof(MelodyTrainerDirectionWithIntervalPage);

    /// <summary>
    /// Settings pages for choosing how notes and intervals are named.
    /// </summary>
    public const string NotesTypeSettingsPage = nameof(NotesTypeSettingsPage);
    public const string IntervalsTypeSettingsPage = nameof(IntervalsTypeSettingsPage);

    /// <summary>
    /// Popup keys. Each ends in Popup, so none can equal a page key, which ends in Page.
    /// </summary>
    public const string SelectNotePopup = nameof(SelectNotePopup);
    public const string SelectHighlightedIntervalsPopup = nameof(SelectHighlightedIntervalsPopup);
    public const string ColorPickerPopup = nameof(ColorPickerPopup);
    public const string UpgradePopup = nameof(UpgradePopup);
    /// <summary>
    /// UpgradePopup and UpgradedPopup differ by one letter and are separate keys.
    /// </summary>
    public const string UpgradedPopup = nameof(UpgradedPopup);
    public const string MessagePopup = nameof(MessagePopup);
    public const string ActionListPopup = nameof(ActionListPopup);
    public const string ConfirmationPopup = nameof(ConfirmationPopup);
    public const string ConfirmationWithTwoOptionsPopup = nameof(ConfirmationWithTwoOptionsPopup);
    public const string EntryPopup = nameof(EntryPopup);
    public const string FullscreenConfirmationPopup = nameof(FullscreenConfirmationPopup);
    public const string ScaleChordHighlightSettingPopup = nameof(ScaleChordHighlightSettingPopup);
    public const string SelectNumberPopup = nameof(SelectNumberPopup);
    public const string SaveFocusSelectionPopup = nameof(SaveFocusSelectionPopup);
    public const string LoadFocusSelectionPopup = nameof(LoadFocusSelectionPopup);
    public const string SnapshotPopup = nameof(SnapshotPopup);
    public const string TextSectionsPopup = nameof(TextSectionsPopup);
    public const string SelectIntervalsPopup = nameof(SelectIntervalsPopup);
    public const string AddOrEditFretboardPatternPopup = nameof(AddOrEditFretboardPatternPopup);
    public const string PatternsSettingsPopup = nameof(PatternsSettingsPopup);
    public const string EnharmonicsSettingsPopup = nameof(EnharmonicsSettingsPopup);
    public const string MetronomePopup = nameof(MetronomePopup);
    public const string FindScalePopup = nameof(FindScalePopup);
}
