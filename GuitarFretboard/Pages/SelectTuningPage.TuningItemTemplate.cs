/*
 * Builds, in code, the row template for the tuning list and looks up styling values from resource
 * dictionaries. Each row's binding context is a Tuning item, so item bindings read its name, notes
 * and flags. Bindings whose source is the page reach the page's BindingContext for the commands
 * and display options that all rows share. Tapping the left column selects the tuning, while the
 * right column holds a more button and a badge. Fonts, colors and styles come from LookupResource.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Shapes;
using GuitarFretboard.Constants;

namespace GuitarFretboard.Pages;

public partial class SelectTuningPage : BasePage
{
    /// <summary>
    /// The factory lambda runs once for each row the list creates, so every row gets its own
    /// controls and gesture recognizers.
    /// </summary>
    private DataTemplate CreateTuningItemTemplate()
    {
        return new DataTemplate(() =>
        {
            // The star column takes the remaining width for the name and notes. The fixed 30-unit
            // column matches the more button's WidthRequest, and the bottom padding of 10
            // separates rows.
            var itemGrid = new Grid
            {
                Padding = new Thickness(0, 0, 0, 10),
                ColumnDefinitions =
                {
                    new ColumnDefinition(GridLength.Star),
                    new ColumnDefinition(new GridLength(30))
                },
                ColumnSpacing = 0
            };

            var tuningStack = new StackLayout();
            Grid.SetColumn(tuningStack, 0);

            // BindingContext.SelectTuningCommand + "." -> Binding to a whole Tuning instance (for example to pass to a command)
            var selectTap = new TapGestureRecognizer();
            selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectTuningCommand", source: this));
            selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            // The recognizer sits on the stack in column 0, so taps on the name or notes select
            // the tuning, but taps in column 1 do not.
            tuningStack.GestureRecognizers.Add(selectTap);

            var nameLabel = new Label();
            nameLabel.SetValue(Label.FontFamilyProperty, LookupResource("MainBoldFont"));
            nameLabel.FontSize = 16;
            nameLabel.SetBinding(Label.TextProperty, new Binding(nameof(Tuning.Name)));
            nameLabel.SetValue(Label.TextColorProperty, LookupResource("MainTextColor"));

            // The IsAddButton binding drives two triggers. This one switches the name to the
            // action color, and the one on notesContainer hides the notes, so an add row shows
            // only its label.
            var addButtonLabelTrigger = new DataTrigger(typeof(Label))
            {
                Binding = new Binding("IsAddButton"),
                Value = "true"
            };
            addButtonLabelTrigger.Setters.Add(new Setter
            {
                Property = Label.TextColorProperty,
                Value = LookupResource("ActionLabel")
            });
            nameLabel.Triggers.Add(addButtonLabelTrigger);
            tuningStack.Children.Add(nameLabel);

            var notesContainer = new ContentView
            {
                HorizontalOptions = LayoutOptions.Start
            };

            var addButtonNotesTrigger = new DataTrigger(typeof(ContentView))
            {
                Binding = new Binding("IsAddButton"),
                Value = "true"
            };
            addButtonNotesTrigger.Setters.Add(new Setter
            {
                Property = VisualElement.IsVisibleProperty,
                Value = false
            });
            notesContainer.Triggers.Add(addButtonNotesTrigger);

            var tuningNotes = new TuningNotes();
            tuningNotes.SetValue(TuningNotes.NoteTextColorProperty, LookupResource("MainTextColor"));
            tuningNotes.SetBinding(TuningNotes.NotesProperty, new Binding(nameof(Tuning.StringNotes)));
            // NotesType and ShowOctaves are read from the page's context rather than the item's,
            // so a change there updates the notes in every row.
            tuningNotes.SetBinding(TuningNotes.NotesTypeProperty, new Binding("BindingContext.NotesType", source: this));
            tuningNotes.SetValue(TuningNotes.OctaveTextColorProperty, LookupResource("SecondaryTextColor"));
            tuningNotes.SetBinding(TuningNotes.ShowOctavesProperty, new Binding("BindingContext.ShowOctaves", source: this));

            notesContainer.Content = tuningNotes;
            tuningStack.Children.Add(notesContainer);
            itemGrid.Children.Add(tuningStack);

            var moreButton = new ContentView();
            Grid.SetColumn(moreButton, 1);
            // Only custom tunings show the more button, and its command receives the row's whole
            // Tuning through the "." binding.
            moreButton.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Tuning.IsCustom)));
            moreButton.WidthRequest = 30;

            var contextMenuTap = new TapGestureRecognizer();
            contextMenuTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OpenContextMenuCommand", source: this));
            contextMenuTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            moreButton.GestureRecognizers.Add(contextMenuTap);

            var moreIcon = new TintedCachedImage
            {
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageResources.More
            };
            moreIcon.SetValue(VisualElement.StyleProperty, LookupResource("IconSmallStyle"));
            moreIcon.VerticalOptions = LayoutOptions.Center;

            moreButton.Content = moreIcon;
            itemGrid.Children.Add(moreButton);

            // The badge shares column 1 with the more button, so a tuning with both IsCustom and
            // IsPro set draws both in the same cell.
            var proBadge = new Badge();
            Grid.SetColumn(proBadge, 1);
            proBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(Tuning.IsPro)));
            proBadge.TranslationY = 0.5;
            proBadge.VerticalOptions = LayoutOptions.Center;
            itemGrid.Children.Add(proBadge);

            return itemGrid;
        });
    }

    /// <summary>
    /// Checks the page's own dictionary first, so a page-level key takes precedence over an
    /// application-wide key with the same name. It then checks Application.Current when one exists
    /// and returns null if neither dictionary has the key. Callers pass the result straight to
    /// SetValue or a Setter without checking it.
    /// </summary>
    private object LookupResource(string key)
    {
        if (this.Resources.TryGetValue(key, out var value))
            return value;

        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;

        return null;
    }
}
