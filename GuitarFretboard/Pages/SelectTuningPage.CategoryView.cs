/*
 * Builds a grouped, non-selectable tuning list whose templates come from page or application
 * resources. Its items bind to whatever binding context the view inherits.
 */
using GuitarFretboard.ViewModels;
using GuitarFretboard.Models;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages;

public partial class SelectTuningPage : BasePage
{
    private View CreateTuningCategoryView()
    {
        var footer = new BoxView
        {
            HeightRequest = 15d
        };
        // A dynamic resource lets the footer spacer follow later changes to the page background
        // color.
        footer.SetDynamicResource(BoxView.ColorProperty, "PageBackgroundColor");

        var collectionView = new CollectionView
        {
            GroupHeaderTemplate = FindStaticResource("TuningGroupTemplate") as DataTemplate,
            IsGrouped = true,
            ItemTemplate = FindStaticResource("TuningTemplate") as DataTemplate,
            SelectionMode = SelectionMode.None,
            VerticalScrollBarVisibility = ScrollBarVisibility.Never,
            Footer = footer
        };
        collectionView.SetBinding(ItemsView.ItemsSourceProperty, new Binding("."));

        return collectionView;
    }

    private object FindStaticResource(string key)
    {
        // Page resources win over application ones with the same key. A missing key returns null,
        // leaving that template unset.
        if (Resources != null && Resources.TryGetValue(key, out var value))
            return value;
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            return value;
        return null;
    }
}
