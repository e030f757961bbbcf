/*
 * Builds the options panel of the trainer game selection page in code as one vertical stack of
 * sections, each bound by name to a property or command of SelectTrainerGamePageViewModel, so the
 * view model holds all state and the views only reflect and edit it. Every section except the
 * interval direction one binds IsVisible to a GameHas... flag, so the view model decides which
 * options the current game shows. The bindings give a path but no Source, so they resolve against
 * the BindingContext the views inherit and stay inert until the view model is that context.
 */
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
    /// <summary>
    /// Each call builds a new, independent tree of views with its own bindings, so the result
    /// should be placed on the page once rather than rebuilt on every appearance.
    /// </summary>
    private View BuildGameOptionsView()
    {
        var layout = new VerticalStackLayout();

        // This row has no visibility binding and is always shown; it offers only these two
        // direction choices.
        var intervalDirectionLayout = new HorizontalStackLayout();

        var intervalDescendingRadioButton = new RadioButton { Content = "Descending" };
        var intervalDescendingTap = new TapGestureRecognizer();
        // The tap runs SelectIntervalDescendingCommand, while the two-way IsChecked binding
        // separately keeps IsIntervalDescending in step with the button's checked state.
        intervalDescendingTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectIntervalDescendingCommand));
        intervalDescendingRadioButton.GestureRecognizers.Add(intervalDescendingTap);
        intervalDescendingRadioButton.SetBinding(RadioButton.IsCheckedProperty, nameof(SelectTrainerGamePageViewModel.IsIntervalDescending), BindingMode.TwoWay);
        // Neither radio button sets a GroupName, so MAUI groups them by their shared parent,
        // intervalDirectionLayout, and checking one unchecks the other.
        intervalDirectionLayout.Children.Add(intervalDescendingRadioButton);

        var intervalAscendingAndDescendingRadioButton = new RadioButton { Content = "Ascending and descending" };
        var intervalAscendingAndDescendingTap = new TapGestureRecognizer();
        intervalAscendingAndDescendingTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectIntervalAscendingAndDescendingCommand));
        intervalAscendingAndDescendingRadioButton.GestureRecognizers.Add(intervalAscendingAndDescendingTap);
        intervalAscendingAndDescendingRadioButton.SetBinding(RadioButton.IsCheckedProperty, nameof(SelectTrainerGamePageViewModel.IsIntervalAscendingAndDescending), BindingMode.TwoWay);
        intervalDirectionLayout.Children.Add(intervalAscendingAndDescendingRadioButton);

        layout.Children.Add(intervalDirectionLayout);

        var notesLayout = new VerticalStackLayout();
        // Hidden unless GameHasNotesSelection is true.
        notesLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasNotesSelection));
        var notesItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical);
        // Span sets the number of columns, so the grid wraps into rows: for example, 12 note
        // options with MaxNoteNameNumberOfOptions at 4 give 3 rows of 4.
        notesItemsLayout.SetBinding(GridItemsLayout.SpanProperty, nameof(SelectTrainerGamePageViewModel.MaxNoteNameNumberOfOptions));
        // OptionTemplate receives the name of the command each option item should run when chosen,
        // so the same template serves the notes, intervals and offset grids.
        var notesCollectionView = new CollectionView { ItemsLayout = notesItemsLayout, ItemTemplate = OptionTemplate(nameof(SelectTrainerGamePageViewModel.SelectNoteCommand)) };
        notesCollectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SelectTrainerGamePageViewModel.NoteOptions), BindingMode.TwoWay);
        notesLayout.Children.Add(notesCollectionView);
        var resetNotesButton = new Button { Text = "Reset notes" };
        // Clears the note choices through the view model rather than in the view.
        resetNotesButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.ResetNoteSelectionCommand));
        notesLayout.Children.Add(resetNotesButton);
        layout.Children.Add(notesLayout);

        var maxAnswerOptionsLayout = new VerticalStackLayout();
        maxAnswerOptionsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasMaxAnswerOptionsSelection));
        // No Minimum, Maximum or Increment is set here, so the stepper uses its defaults of 0 to
        // 100 in steps of 1, and MaxAnswerOptions can only be moved within that range.
        var maxAnswerOptionsStepper = new Stepper();
        maxAnswerOptionsStepper.SetBinding(Stepper.ValueProperty, nameof(SelectTrainerGamePageViewModel.MaxAnswerOptions), BindingMode.TwoWay);
        maxAnswerOptionsLayout.Children.Add(maxAnswerOptionsStepper);
        layout.Children.Add(maxAnswerOptionsLayout);

        var numberOfNotesLayout = new VerticalStackLayout();
        numberOfNotesLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasNumberOfNotesSelection));
        // Same defaults as the answer options stepper: NumberOfNotes moves from 0 to 100 in steps
        // of 1.
        var numberOfNotesStepper = new Stepper();
        numberOfNotesStepper.SetBinding(Stepper.ValueProperty, nameof(SelectTrainerGamePageViewModel.NumberOfNotes), BindingMode.TwoWay);
        numberOfNotesLayout.Children.Add(numberOfNotesStepper);
        layout.Children.Add(numberOfNotesLayout);

        var intervalsLayout = new VerticalStackLayout();
        intervalsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasIntervalsSelection));
        var intervalsItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical);
        // Columns follow MaxIntervalsNameNumberOfOptions in the same way as the notes grid.
        intervalsItemsLayout.SetBinding(GridItemsLayout.SpanProperty, nameof(SelectTrainerGamePageViewModel.MaxIntervalsNameNumberOfOptions));
        var intervalsCollectionView = new CollectionView { ItemsLayout = intervalsItemsLayout, ItemTemplate = OptionTemplate(nameof(SelectTrainerGamePageViewModel.SelectIntervalCommand)) };
        intervalsCollectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SelectTrainerGamePageViewModel.IntervalsOptions), BindingMode.TwoWay);
        intervalsLayout.Children.Add(intervalsCollectionView);
        var resetIntervalsButton = new Button { Text = "Reset intervals" };
        resetIntervalsButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.ResetIntervalSelectionCommand));
        intervalsLayout.Children.Add(resetIntervalsButton);
        layout.Children.Add(intervalsLayout);

        // Holds three preset buttons above a grid of individual options, all bound to the
        // exclusive-by-offset commands and options.
        var intervalsExclusiveByOffsetLayout = new VerticalStackLayout();
        intervalsExclusiveByOffsetLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasIntervalsExclusiveByOffsetSelection));
        var majorScaleButton = new Button { Text = "Major" };
        majorScaleButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectMajorScaleIntervalsExclusiveByOffsetCommand));
        intervalsExclusiveByOffsetLayout.Children.Add(majorScaleButton);
        var minorScaleButton = new Button { Text = "Minor" };
        minorScaleButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectMinorScaleIntervalsExclusiveByOffsetCommand));
        intervalsExclusiveByOffsetLayout.Children.Add(minorScaleButton);
        var melodyScaleButton = new Button();
        melodyScaleButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectMelodyScaleCommand));
        // This button has no fixed text; its label follows MelodyScaleName, so the view model can
        // rename it as the melody scale changes.
        melodyScaleButton.SetBinding(Button.TextProperty, nameof(SelectTrainerGamePageViewModel.MelodyScaleName), BindingMode.TwoWay);
        intervalsExclusiveByOffsetLayout.Children.Add(melodyScaleButton);
        var intervalsExclusiveByOffsetItemsLayout = new GridItemsLayout(ItemsLayoutOrientation.Vertical);
        intervalsExclusiveByOffsetItemsLayout.SetBinding(GridItemsLayout.SpanProperty, nameof(SelectTrainerGamePageViewModel.MaxIntervalsExclusiveByOffsetOptions));
        // Items here run SelectIntervalExclusiveByOffsetCommand, unlike the intervals grid above,
        // which runs SelectIntervalCommand.
        var intervalsExclusiveByOffsetCollectionView = new CollectionView { ItemsLayout = intervalsExclusiveByOffsetItemsLayout, ItemTemplate = OptionTemplate(nameof(SelectTrainerGamePageViewModel.SelectIntervalExclusiveByOffsetCommand)) };
        intervalsExclusiveByOffsetCollectionView.SetBinding(ItemsView.ItemsSourceProperty, nameof(SelectTrainerGamePageViewModel.IntervalsExclusiveByOffsetOptions), BindingMode.TwoWay);
        intervalsExclusiveByOffsetLayout.Children.Add(intervalsExclusiveByOffsetCollectionView);
        layout.Children.Add(intervalsExclusiveByOffsetLayout);

        var chordProgressionLayout = new VerticalStackLayout();
        chordProgressionLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasChordProgressionTypeSelection));
        var chordProgressionButton = new Button();
        chordProgressionButton.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.SelectChordProgressionCommand));
        // The path reaches into SelectedChordProgression for its Name; while
        // SelectedChordProgression is null the path cannot resolve and the button shows no text.
        chordProgressionButton.SetBinding(Button.TextProperty, nameof(SelectTrainerGamePageViewModel.SelectedChordProgression) + ".Name", BindingMode.TwoWay);
        chordProgressionLayout.Children.Add(chordProgressionButton);
        layout.Children.Add(chordProgressionLayout);

        var noteRangeLayout = new VerticalStackLayout();
        noteRangeLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasNoteRangeSelection));
        // The stack order is end checkbox, start checkbox, end slider, start slider, so each end
        // control sits above its start counterpart.
        var noteRangeEndAltCheckBox = new CheckBox();
        // Binds to IsAlt on the end note object itself, so that object must raise its own change
        // notifications for a change from code to reach the box.
        noteRangeEndAltCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeEndNoteValue) + ".IsAlt", BindingMode.TwoWay);
        noteRangeLayout.Children.Add(noteRangeEndAltCheckBox);
        var noteRangeStartAltCheckBox = new CheckBox();
        noteRangeStartAltCheckBox.SetBinding(CheckBox.IsCheckedProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeStartNoteValue) + ".IsAlt", BindingMode.TwoWay);
        noteRangeLayout.Children.Add(noteRangeStartAltCheckBox);
        // Both sliders take the same range from NoteRangeMinValue and NoteRangeMaxValue.
        var noteRangeEndSlider = new Slider();
        noteRangeEndSlider.SetBinding(Slider.MaximumProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeMaxValue));
        noteRangeEndSlider.SetBinding(Slider.MinimumProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeMinValue));
        // The slider clamps Value into its range: with a range of 40 to 76, an end value of 80 is
        // shown at 76.
        noteRangeEndSlider.SetBinding(Slider.ValueProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeEndNoteValue) + ".Value", BindingMode.TwoWay);
        noteRangeLayout.Children.Add(noteRangeEndSlider);
        var noteRangeStartSlider = new Slider();
        noteRangeStartSlider.SetBinding(Slider.MaximumProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeMaxValue));
        noteRangeStartSlider.SetBinding(Slider.MinimumProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeMinValue));
        // Like the end slider, this binds through to the Value property of NoteRangeStartNoteValue
        // rather than to a number on the view model itself.
        noteRangeStartSlider.SetBinding(Slider.ValueProperty, nameof(SelectTrainerGamePageViewModel.NoteRangeStartNoteValue) + ".Value", BindingMode.TwoWay);
        noteRangeLayout.Children.Add(noteRangeStartSlider);
        layout.Children.Add(noteRangeLayout);

        return layout;
    }
}
