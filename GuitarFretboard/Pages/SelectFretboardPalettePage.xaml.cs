/*
 * Builds a fretboard palette picker entirely in code. The top row is a header holding a title, a
 * horizontal strip of inlay types and a close control. The second row holds a scrollable body with
 * custom and miscellaneous palette lists, plus a loading overlay. Every data element binds by name
 * to the binding context, which must expose InlaysTypes, CustomPalettes, AnyCustomPalettes,
 * Palettes, IsBusy, CloseCommand and AddFretboardPaletteCommand. Colors, fonts and styles come
 * from application resources through SetStaticResource, which skips keys the application lacks.
 * InitializeContent must run while the page's Resources still holds FretboardPaletteTemplate.
 */
using GuitarFretboard.ViewModels;
using GuitarFretboard.Resources;
using GuitarFretboard.Controls;
using GuitarFretboard.Converters;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using GuitarFretboard.Models;
using System.Runtime.CompilerServices;

namespace GuitarFretboard.Pages;

public partial class SelectFretboardPalettePage : BasePage
{
    /// <summary>
    /// Builds the page in code; the palette template, from the XAML's resources, is shared by the
    /// custom and built-in lists, and the header title hides while IsBusy.
    /// </summary>
    private void InitializeContent()
    {
        var inverseBoolConverter = new InverseBoolConverter();
        // The template must be read before the next statement replaces Resources, or it is lost;
        // the ResourceDictionary indexer throws if the key is absent.
        var fretboardPaletteTemplate = (DataTemplate)Resources["FretboardPaletteTemplate"];

        // Assigning a new dictionary drops every earlier page resource, so only these two keys
        // remain for any later lookups.
        Resources = new ResourceDictionary
        {
            { "InverseBoolConverter", inverseBoolConverter },
            { "FretboardPaletteTemplate", fretboardPaletteTemplate }
        };

        // The value is copied once at build time, so a later change to the application entry does
        // not reach this page, unlike the dynamic SafeAreaMargin padding below.
        SetStaticResource(this, BackgroundColorProperty, "PageBackgroundColor");

        var header = new Grid
        {
            Padding = new Thickness(10),
            ColumnDefinitions =
            {
                new ColumnDefinition(GridLength.Auto),
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto)
            }
        };
        // Row 0 is Auto-sized, so the header takes only its content height and the body gets the
        // rest.
        Grid.SetRow(header, 0);

        // The ContentView wrapper carries the tap recognizer, so tapping anywhere on it runs
        // CloseCommand from the binding context.
        var closeButton = new ContentView();
        Grid.SetColumn(closeButton, 2);
        var closeTap = new TapGestureRecognizer();
        closeTap.SetBinding(TapGestureRecognizer.CommandProperty, "CloseCommand");
        closeButton.GestureRecognizers.Add(closeTap);

        var closeIcon = new TintedCachedImage
        {
            HorizontalOptions = LayoutOptions.End,
            Source = ImageResources.Close,
            VerticalOptions = LayoutOptions.Center
        };
        SetStaticResource(closeIcon, StyleProperty, "IconStyle");
        closeButton.Content = closeIcon;
        header.Children.Add(closeButton);

        var titleLabel = new Label
        {
            Margin = new Thickness(10, 0, 0, 0),
            FontSize = 18,
            HorizontalOptions = LayoutOptions.Center,
            Text = "Inlays",
            VerticalOptions = LayoutOptions.Center
        };
        // Columns are title (Auto), inlay strip (Star, fills the middle) and close control (Auto).
        Grid.SetColumn(titleLabel, 0);
        SetStaticResource(titleLabel, Label.FontFamilyProperty, "MainBoldFont");
        titleLabel.SetBinding(IsVisibleProperty, new Binding("IsBusy", converter: inverseBoolConverter));
        SetStaticResource(titleLabel, Label.TextColorProperty, "MainTextColor");
        header.Children.Add(titleLabel);

        var inlaysScroll = new ScrollView();
        Grid.SetColumn(inlaysScroll, 1);
        var inlaysList = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Spacing = 0
        };
        inlaysList.SetBinding(BindableLayout.ItemsSourceProperty, "InlaysTypes");
        // Each InlaysTypes item is rendered with the template returned by
        // CreateInlaysTypeTemplate.
        BindableLayout.SetItemTemplate(inlaysList, CreateInlaysTypeTemplate());
        inlaysScroll.Content = inlaysList;
        header.Children.Add(inlaysScroll);

        var mainScroll = new ScrollView
        {
            VerticalScrollBarVisibility = ScrollBarVisibility.Never
        };
        Grid.SetRow(mainScroll, 1);

        var content = new StackLayout
        {
            Spacing = 0
        };
        // A dynamic resource, so the padding follows later changes to SafeAreaMargin.
        content.SetDynamicResource(Microsoft.Maui.Controls.Layout.PaddingProperty, "SafeAreaMargin");

        var customTitle = new Label
        {
            Padding = new Thickness(20, 0, 20, 20),
            FontSize = 18,
            Text = "Custom"
        };
        SetStaticResource(customTitle, Label.FontFamilyProperty, "MainBoldFont");
        SetStaticResource(customTitle, Label.TextColorProperty, "MainTextColor");
        content.Children.Add(customTitle);

        var customPalettesList = new StackLayout
        {
            Padding = new Thickness(0, 0, 0, 20),
            Spacing = 20
        };
        BindableLayout.SetItemTemplate(customPalettesList, fretboardPaletteTemplate);
        customPalettesList.SetBinding(BindableLayout.ItemsSourceProperty, "CustomPalettes");
        // When AnyCustomPalettes is false the list and its 20-unit bottom padding collapse, while
        // the add label below stays visible.
        customPalettesList.SetBinding(IsVisibleProperty, "AnyCustomPalettes");
        content.Children.Add(customPalettesList);

        var addPaletteLabel = new Label
        {
            FontSize = 16,
            HorizontalOptions = LayoutOptions.Center,
            Text = "+ Add custom fretboard palette"
        };
        SetStaticResource(addPaletteLabel, Label.FontFamilyProperty, "MainBoldFont");
        SetStaticResource(addPaletteLabel, Label.TextColorProperty, "ActionLabel");
        var addPaletteTap = new TapGestureRecognizer();
        addPaletteTap.SetBinding(TapGestureRecognizer.CommandProperty, "AddFretboardPaletteCommand");
        addPaletteLabel.GestureRecognizers.Add(addPaletteTap);
        content.Children.Add(addPaletteLabel);

        var miscellaneousTitle = new Label
        {
            Margin = new Thickness(20),
            FontSize = 18,
            Text = "Miscellaneous"
        };
        SetStaticResource(miscellaneousTitle, Label.FontFamilyProperty, "MainBoldFont");
        SetStaticResource(miscellaneousTitle, Label.TextColorProperty, "MainTextColor");
        content.Children.Add(miscellaneousTitle);

        var palettesList = new StackLayout
        {
            Padding = new Thickness(0, 0, 0, 20),
            Spacing = 20
        };
        // Uses the same template instance as the custom list, so both lists render palettes alike.
        BindableLayout.SetItemTemplate(palettesList, fretboardPaletteTemplate);
        palettesList.SetBinding(BindableLayout.ItemsSourceProperty, "Palettes");
        content.Children.Add(palettesList);

        mainScroll.Content = content;

        var loadingIndicator = new LoadingIndicator();
        Grid.SetRow(loadingIndicator, 1);
        // Shifts the spinner 30 units upward within the body area.
        loadingIndicator.SetValue(LoadingIndicator.ActivityIndicatorTranslationYProperty, -30d);
        loadingIndicator.SetBinding(LoadingIndicator.IsLoadingProperty, "IsBusy");

        var root = new Grid
        {
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star)
            },
            RowSpacing = 0
        };
        // Children added later draw on top, so the loading indicator, sharing row 1 with
        // mainScroll, overlays the palette lists.
        root.Children.Add(header);
        root.Children.Add(mainScroll);
        root.Children.Add(loadingIndicator);

        Content = root;
    }

    /// <summary>
    /// Looks only in Application.Current.Resources, not the page's own dictionary; if there is no
    /// application or the key is missing, the property silently keeps its default, e.g. a missing
    /// "IconStyle" leaves the close icon unstyled.
    /// </summary>
    private static void SetStaticResource(BindableObject target, BindableProperty property, string key)
    {
        if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var value))
        {
            target.SetValue(property, value);
        }
    }
}
