/*
 * Code-behind for the trainer-selection page. A static template draws each selectable
 * melody-trainer label type as a checkbox beside its name. When the page appears, it waits briefly
 * and then expands the section whose mode matches the stored game mode. When the page is navigated
 * to, it enables the shell menu if internal storage is available. Button handlers pass their
 * clicks on to page methods. SelectTrainerSection maps a game mode to that section's info handler,
 * following the same mode order that OnAppearing uses for the expanders.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
    /// <summary>
    /// Being static, one template is shared by every instance of the page; each item it builds is a
    /// horizontal row holding a checkbox and a label, both bound to the item's data context.
    /// </summary>
    private static readonly DataTemplate MelodyTrainerAdditionalLabelTypeTemplate = new DataTemplate(() =>
    {
        var checkBox = new CheckBox();
        // The TwoWay binding writes a tick or untick back into IsSelected on the bound item, not
        // only reading it.
        checkBox.SetBinding(CheckBox.IsCheckedProperty, nameof(MelodyTrainerAdditionalLabelTypeSelectable.IsSelected), BindingMode.TwoWay);

        // Centering vertically lines the label's text up with the checkbox beside it.
        var label = new Label { VerticalOptions = LayoutOptions.Center };
        label.SetBinding(Label.TextProperty, nameof(MelodyTrainerAdditionalLabelTypeSelectable.Name));

        return new HorizontalStackLayout { Children = { checkBox, label } };
    });

    protected override void OnAppearing()
    {
        base.OnAppearing();

        // The work is started on a background task and not awaited, so OnAppearing returns at
        // once; the 200 ms wait happens off the UI thread.
        Task.Run(async () =>
        {
            await Task.Delay(200);

            // Dispatch moves the expander work back onto the page's dispatcher, since the
            // expanders are UI elements.
            Dispatcher.Dispatch(() =>
            {
                // If any one of the nine expanders is null, the method returns and no section is
                // expanded, not even the one for the current mode.
                if (RandomNotesPurePracticeSoloExpander == null || SingleNotesPurePracticeSoloExpander == null ||
                    ForcedFretPurePracticeSoloExpander == null || ForcedStringPurePracticeSoloExpander == null ||
                    RandomNotesPracticeWithTempoSoloExpander == null || MelodyTrainerSoloExpander == null ||
                    IntervalPracticeSoloExpander == null || TargetNotesPurePracticeSoloExpander == null || TriadInversionsPracticeSoloExpander == null)
                {
                    return;
                }

                // Only the expander matching Settings.GameModeType is touched; the others keep
                // whatever state they already have, and a mode not listed here expands nothing.
                if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.RandomNotesPurePractice)
                {
                    // Toggle flips the state, so checking IsExpanded first keeps an already open
                    // section open instead of collapsing it; every branch below uses the same
                    // guard.
                    if (!RandomNotesPurePracticeSoloExpander.IsExpanded)
                    {
                        RandomNotesPurePracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.SingleNotesPurePractice)
                {
                    if (!SingleNotesPurePracticeSoloExpander.IsExpanded)
                    {
                        SingleNotesPurePracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.ForcedFretPurePractice)
                {
                    if (!ForcedFretPurePracticeSoloExpander.IsExpanded)
                    {
                        ForcedFretPurePracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.ForcedStringPurePractice)
                {
                    if (!ForcedStringPurePracticeSoloExpander.IsExpanded)
                    {
                        ForcedStringPurePracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.RandomNotesPracticeWithTempo)
                {
                    if (!RandomNotesPracticeWithTempoSoloExpander.IsExpanded)
                    {
                        RandomNotesPracticeWithTempoSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.MelodyTrainer)
                {
                    if (!MelodyTrainerSoloExpander.IsExpanded)
                    {
                        MelodyTrainerSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.IntervalPractice)
                {
                    if (!IntervalPracticeSoloExpander.IsExpanded)
                    {
                        IntervalPracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.TargetNotesPurePractice)
                {
                    if (!TargetNotesPurePracticeSoloExpander.IsExpanded)
                    {
                        TargetNotesPurePracticeSoloExpander.Toggle();
                    }
                }
                else if (Settings.GameModeType == GameModeGuidedPath.GuidedPathType.TriadInversionsPractice)
                {
                    if (!TriadInversionsPracticeSoloExpander.IsExpanded)
                    {
                        // Last mapped mode; the chain ends here with no fallback branch.
                        TriadInversionsPracticeSoloExpander.Toggle();
                    }
                }
            });
        });
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);

        // The menu is only enabled when the internal storage capability is present, and never
        // disabled here; the null-conditional call skips it entirely when AppShellModel is null.
        if (IsStorageCapabilityAvailable(GuitarFretboard.Repositories.StorageType.Internal))
        {
            AppShellModel?.SetMenuEnabled(true);
        }
    }

    private void CloseSectionPopup_Button_OnClicked(object? sender, EventArgs e)
    {
        // The button only forwards the click to CloseSectionPopup.
        CloseSectionPopup();
    }

    private void OpenOptionsForActualSelectedTrainerType_ImageButton_OnClicked(object? sender, EventArgs e)
    {
        // The button only forwards the click to OptionTypeButtonPressed.
        OptionTypeButtonPressed();
    }

    /// <summary>
    /// Each mode calls its section's info handler with this page as sender and EventArgs.Empty, so
    /// it acts as if that section's info had been clicked. For example, MelodyTrainer goes to
    /// MelodyTrainerSection_InfoClicked.
    /// </summary>
    private void SelectTrainerSection(GameModeGuidedPath.GuidedPathType gameModeType)
    {
        if (gameModeType == GameModeGuidedPath.GuidedPathType.RandomNotesPurePractice)
        {
            RandomNotesPurePracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.SingleNotesPurePractice)
        {
            SingleNotesPurePracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.ForcedFretPurePractice)
        {
            ForcedFretPurePracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.ForcedStringPurePractice)
        {
            ForcedStringPurePracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.RandomNotesPracticeWithTempo)
        {
            RandomNotesPracticeWithTempoSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.MelodyTrainer)
        {
            MelodyTrainerSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.IntervalPractice)
        {
            IntervalPracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.TargetNotesPurePractice)
        {
            TargetNotesPurePracticeSection_InfoClicked(this, EventArgs.Empty);
        }
        else if (gameModeType == GameModeGuidedPath.GuidedPathType.TriadInversionsPractice)
        {
            // A value matching none of the nine modes falls through, and no handler is called.
            TriadInversionsPracticeSection_InfoClicked(this, EventArgs.Empty);
        }
    }
}
