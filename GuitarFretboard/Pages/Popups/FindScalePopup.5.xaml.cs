using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages.Popups;

public partial class FindScalePopup : BasePopup
{
    /// <summary>
    /// Template for one interval's list of enharmonic spellings: a vertical stack
    /// bound to the list itself, rendering each spelling with the item template.
    /// </summary>
    private DataTemplate CreateEnharmonicListTemplate()
    {
        // The factory runs once per rendered interval, giving each its own stack.
        return new DataTemplate(() =>
        {
            var stack = new VerticalStackLayout
            {
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start
            };
            // "." binds to the whole binding context, so each interval's spelling list must itself
            // be the context.
            stack.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("."));
            BindableLayout.SetItemTemplate(stack, CreateEnharmonicItemTemplate());
            return stack;
        });
    }
}
