/*
 * Builds the row layout for a list of selectable notes: a one-row grid holding a switch, the
 * note's name and its enharmonic equivalent, each bound to the row's item.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Pages;

public partial class NotesTypeSettingsPage : BasePage
{
    // Item layout for a selectable note with its enharmonic equivalent
    private static DataTemplate CreateNoteWithEnharmonicTemplate() => new(() =>
    {
        // The switch column sizes to its content, and the two star columns split the remaining
        // width equally between the labels.
        var grid = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Star)
            }
        };

        var selectedSwitch = new Switch();
        // TwoWay lets toggling the switch write IsSelected back to the bound item.
        selectedSwitch.SetBinding(Switch.IsToggledProperty, nameof(NoteWithEnharmonicSelectable.IsSelected), BindingMode.TwoWay);

        var nameLabel = new Label { VerticalOptions = LayoutOptions.Center };
        nameLabel.SetBinding(Label.TextProperty, nameof(NoteWithEnharmonicSelectable.Name));

        var enharmonicLabel = new Label { VerticalOptions = LayoutOptions.Center };
        enharmonicLabel.SetBinding(Label.TextProperty, nameof(NoteWithEnharmonicSelectable.EnharmonicEquivalent));

        // Column indices match the definitions above, all in row 0.
        grid.Add(selectedSwitch, 0, 0);
        grid.Add(nameLabel, 1, 0);
        grid.Add(enharmonicLabel, 2, 0);

        return grid;
    });
}
