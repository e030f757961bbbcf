/*
 * Gives three bindable layouts their item templates once the XAML views exist, and builds one of
 * those templates in code. Each item that template shows becomes a padded, fixed-width stack whose
 * background colour comes from the item's Note through a converter resource. Two centred labels in
 * the stack show IntervalName and NoteName in the bold font and text colour resources.
 */
using Microsoft.Maui.Controls;
using GuitarFretboard.Models;

namespace GuitarFretboard.Pages;

public partial class InformationPage : BasePage
{
    public InformationPage()
    {
        // This must run first, since it creates the named layouts that the next lines give
        // templates to.
        InitializeComponent();

        // The cast is needed because LoadDataTemplate is declared to return object.
        BindableLayout.SetItemTemplate(degreesLayout, (DataTemplate)LoadDataTemplate());
        BindableLayout.SetItemTemplate(modesLayout, new DataTemplate(LoadModeTemplate));
        BindableLayout.SetItemTemplate(chordsLayout, CreateScaleDegreeTemplate());
    }

    /// <summary>
    /// Loads the data template for a scale degree.
    /// </summary>
    /// <returns>DataTemplate type object.</returns>
    private object LoadDataTemplate()
    {
        // The bindable layout calls this factory once per item, so each item gets its own views
        // and resources are resolved then.
        return new DataTemplate(() =>
        {
            // Main stack layout
            var stackLayout = new StackLayout
            {
                Padding = new Thickness(10, 5, 5, 5)
            };
            // Resources are looked up when the template builds an item, in this page's resources
            // and then the application's (the theme keys live there).
            stackLayout.SetBinding(
                VisualElement.BackgroundColorProperty,
                new Binding(
                    nameof(ScaleDegreeInfo.Note),
                    converter: (IValueConverter)FindResource("NoteToColorConverter")));

            stackLayout.Spacing = 0;
            stackLayout.WidthRequest = 150;

            // Interval name label
            var intervalLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
            };
            // SetValue stores the resource value found now, so later changes to that resource do
            // not reach labels already built.
            intervalLabel.SetValue(Label.FontFamilyProperty, FindResource("MainBoldFont"));
            // No source is given, so the path is read from the item the bindable layout sets as
            // this view's BindingContext.
            intervalLabel.SetBinding(
                Label.TextProperty,
                new Binding(
                    nameof(ScaleDegreeInfo.IntervalName)));
            intervalLabel.SetValue(Label.TextColorProperty, FindResource("MainTextColor"));
            stackLayout.Children.Add(intervalLabel);

            // Note name label
            var noteLabel = new Label
            {
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Center,
            };
            noteLabel.SetValue(Label.FontFamilyProperty, FindResource("MainBoldFont"));
            noteLabel.SetBinding(
                Label.TextProperty,
                new Binding(
                    nameof(ScaleDegreeInfo.NoteName)));
            noteLabel.SetValue(Label.TextColorProperty, FindResource("MainTextColor"));
            stackLayout.Children.Add(noteLabel);

            return stackLayout;
        });
    }
}
