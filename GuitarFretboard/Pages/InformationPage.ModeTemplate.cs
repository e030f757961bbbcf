/*
 * Builds, in code, the cell for one mode item: a 150-wide grid tinted from the item's Note, with
 * the mode name, an optional intervals line and a badge shown when Mode.IsPro. Tapping the cell
 * sends the item to the page's SelectScaleCommand. Colors and the converter come from
 * FindTemplateResource.
 */
using GuitarFretboard.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages
{
    public partial class InformationPage : BasePage
    {
        private object LoadModeTemplate()
        {
            var grid = new Grid
            {
                Padding = new Thickness(10, 5, 5, 5)
            };
            grid.SetBinding(VisualElement.BackgroundColorProperty,
                new Binding("Note", converter: (IValueConverter)FindTemplateResource("NoteToColorConverter")));
            grid.ColumnDefinitions = new ColumnDefinitionCollection(
                new ColumnDefinition(GridLength.Star),
                new ColumnDefinition(GridLength.Auto));
            grid.ColumnSpacing = 0;
            grid.WidthRequest = 150;

            var tapGesture = new TapGestureRecognizer();
            // The item's binding context is the mode item, so the command is bound through
            // informationPageRoot to reach the page's view model.
            tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.SelectScaleCommand", source: informationPageRoot));
            // The path "." passes the whole bound item as the command parameter.
            tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
            grid.GestureRecognizers.Add(tapGesture);

            var textStack = new StackLayout
            {
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetColumn(textStack, 0);

            var nameLabel = new Label
            {
                FontSize = 16
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Mode.Name"));
            nameLabel.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("MainTextColor");
            textStack.Children.Add(nameLabel);

            var intervalsLabel = new Label
            {
                FontSize = 14
            };
            // Visibility follows a page-level setting rather than the item, so every cell shows or
            // hides its intervals together.
            intervalsLabel.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("BindingContext.ShowScaleIntervalsOnScaleDegreeScales", source: informationPageRoot));
            intervalsLabel.SetBinding(Label.TextProperty, new Binding("Mode.IntervalsString"));
            intervalsLabel.TextColor = (Microsoft.Maui.Graphics.Color)FindTemplateResource("SecondaryTextColor");
            textStack.Children.Add(intervalsLabel);

            grid.Children.Add(textStack);

            var proBadge = new Badge();
            Grid.SetColumn(proBadge, 1);
            // The fallback value applies when Mode.IsPro cannot be resolved, such as when Mode is
            // null.
            proBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("Mode.IsPro") { FallbackValue = "false" });
            proBadge.VerticalOptions = LayoutOptions.Start;
            grid.Children.Add(proBadge);

            return grid;
        }

        /// <summary>
        /// The page's own Resources are checked first, so a page key shadows an application key of
        /// the same name; null is returned when neither defines it.
        /// </summary>
        private object FindTemplateResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
