/*
 * Builds the item template for inlay-type choices, where each item becomes a centred 40x40 icon
 * button that shows the item's icon and selection state and sends the item to the page's selection
 * command.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Pages;

public partial class SelectFretboardPalettePage : BasePage
{
    private DataTemplate CreateInlaysTypeTemplate() => new DataTemplate(() =>
    {
        var button = new SelectableIconButton
        {
            HorizontalOptions = LayoutOptions.Center,
            IconHeight = 40d,
            IconWidth = 40d
        };

        // The item's own BindingContext is the item, so the command is read from the named root
        // element's BindingContext instead.
        button.SetBinding(SelectableIconButton.CommandProperty,
            new Binding("BindingContext.SelectInlaysTypeCommand", source: this.FindByName("selectFretboardPaletteRoot")));
        // "." passes the bound item itself as the parameter.
        button.SetBinding(SelectableIconButton.CommandParameterProperty, new Binding("."));
        button.SetBinding(SelectableIconButton.IconProperty, new Binding(nameof(InlaysTypeSelectable.Icon)));
        button.SetBinding(SelectableContentView.IsSelectedProperty, new Binding(nameof(InlaysTypeSelectable.IsSelected)));

        return button;
    });
}
