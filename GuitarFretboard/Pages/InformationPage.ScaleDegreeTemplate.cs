/*
 * Builds the item template for scale-degree entries: each item becomes a fixed-width, padded
 * container tinted from the item's Note and holding a scale list fed by the item's Chords. Styling
 * values are looked up by key through FindResource. Highlight state, interval visibility and tap
 * handling are bound to the page root's BindingContext rather than the item, so all items share
 * one page-level state.
 */
using Microsoft.Maui.Storage;
using GuitarFretboard.ViewModels;
using GuitarFretboard.Converters;
using GuitarFretboard.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages;

public partial class InformationPage : BasePage
{
    private DataTemplate CreateScaleDegreeTemplate()
    {
        // The factory runs once for each item the list creates, so no control instances are shared
        // between items.
        return new DataTemplate(() =>
        {
            var scaleList = new ScaleStartingOnParentIntervalList();
            var container = new ContentView
            {
                Padding = new Thickness(10, 5, 5, 5)
            };

            container.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Note", converter: (IValueConverter)FindResource("NoteToColorConverter")));
            container.WidthRequest = 150;

            scaleList.SetValue(ScaleStartingOnParentIntervalList.BadgeColorProperty, FindResource("ProColor"));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.BadgeTextColorProperty, FindResource("BadgeTextColor"));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.BadgeTextSizeProperty, 12f);
            // With informationPageRoot as the source, the path walks into the page's
            // BindingContext, so highlighting follows the page state and not the item's data.
            scaleList.SetBinding(ScaleStartingOnParentIntervalList.HighlightedScaleProperty,
                new Binding("BindingContext.HighlightedChord", source: informationPageRoot));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.IntervalsTextColorProperty, FindResource("SecondaryTextColor"));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.IntervalsTextSizeProperty, 14f);
            scaleList.SetBinding(ScaleStartingOnParentIntervalList.ScalesProperty, new Binding("Chords"));
            scaleList.SetBinding(ScaleStartingOnParentIntervalList.ShowIntervalsProperty,
                new Binding("BindingContext.ShowScaleIntervalsOnScaleDegreeScales", source: informationPageRoot));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.SpacingProperty, 6f);
            scaleList.SetValue(ScaleStartingOnParentIntervalList.SpacingBetweenNameAndIntervalsProperty, 3f);
            // Taps go to the page-level command, which lets a tap in one item change the highlight
            // shown in all of them.
            scaleList.SetBinding(ScaleStartingOnParentIntervalList.TapCommandProperty,
                new Binding("BindingContext.HighlightChordCommand", source: informationPageRoot));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.TextColorProperty, FindResource("MainTextColor"));
            scaleList.SetValue(ScaleStartingOnParentIntervalList.TextSizeProperty, 16f);

            container.Content = scaleList;
            return container;
        });
    }

    /// <summary>
    /// Page resources are checked before application resources, so a page key overrides an
    /// application key of the same name; null is returned when neither has the key.
    /// </summary>
    private object FindResource(string key)
    {
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
