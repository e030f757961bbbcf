/*
 * Builds the tuning page's controls in code, registering the row templates in page resources
 * before the tuning-group grid looks them up, with all content coming from bindings.
 */
namespace GuitarFretboard.Pages {
    using System;
    
    
    public partial class SelectTuningPage : BasePage {
        
        [global::System.Diagnostics.CodeAnalysis.MemberNotNullAttribute("selectTuningPageRoot")]
        private void InitializeComponent() {
            this.selectTuningPageRoot = this;
            this.Resources = new global::Microsoft.Maui.Controls.ResourceDictionary();
            ((global::Microsoft.Maui.Controls.ResourceDictionary)(this.Resources)).Add("InverseBoolConverter", new global::GuitarFretboard.Converters.InverseBoolConverter());
            global::Microsoft.Maui.Controls.DataTemplate TuningTemplate() {
                global::Microsoft.Maui.Controls.DataTemplate __template = new global::Microsoft.Maui.Controls.DataTemplate(() => {
                    Microsoft.Maui.Controls.StackLayout stackLayout = new Microsoft.Maui.Controls.StackLayout();

                    stackLayout.SetValue(Microsoft.Maui.Controls.StackLayout.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                    stackLayout.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);

                    Microsoft.Maui.Controls.Label label = new Microsoft.Maui.Controls.Label();
                    label.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 14.0);
                    label.SetValue(Microsoft.Maui.Controls.Label.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                    label.SetValue(Microsoft.Maui.Controls.Label.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                    label.SetValue(Microsoft.Maui.Controls.Label.MarginProperty, new Microsoft.Maui.Thickness(3));
                    label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Name"));
                    label.SetBinding(Microsoft.Maui.Controls.VisualElement.IsEnabledProperty, new Microsoft.Maui.Controls.Binding("IsSelected",
                        converter: ((global::Microsoft.Maui.Controls.IValueConverter)this.Resources["InverseBoolConverter"])));
                    label.SetAppThemeColor(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["PageBackgroundColor"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["PageBackgroundColor"]))), (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["PageBackgroundColorDark"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["PageBackgroundColorDark"]))));

                    stackLayout.Children.Add(label);

                    Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer = new Microsoft.Maui.Controls.TapGestureRecognizer();
                    tapGestureRecognizer.SetBinding(Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new Microsoft.Maui.Controls.Binding("BindingContext.TuningSelectedCommand", source: this.selectTuningPageRoot));
                    tapGestureRecognizer.SetBinding(Microsoft.Maui.Controls.TapGestureRecognizer.CommandParameterProperty, new Microsoft.Maui.Controls.Binding("."));

                    label.GestureRecognizers.Add(tapGestureRecognizer);

                    return stackLayout;
                });

                return __template;
            }
            ((global::Microsoft.Maui.Controls.ResourceDictionary)(this.Resources)).Add("TuningTemplate", TuningTemplate());
            global::Microsoft.Maui.Controls.DataTemplate TuningGroupTemplate() {
                global::Microsoft.Maui.Controls.DataTemplate __template = new global::Microsoft.Maui.Controls.DataTemplate(() => {
                    Microsoft.Maui.Controls.Grid grid = new Microsoft.Maui.Controls.Grid();

                    grid.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Start);
                    grid.SetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new Microsoft.Maui.Controls.ColumnDefinitionCollection(
                        [
                            new Microsoft.Maui.Controls.ColumnDefinition(new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star)),
                            new Microsoft.Maui.Controls.ColumnDefinition(Microsoft.Maui.GridLength.Auto)
                        ]
                    ));

                    Microsoft.Maui.Controls.Label label = new Microsoft.Maui.Controls.Label();
                    label.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 16.0);
                    label.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                    label.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                    label.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("Name"));
                    label.SetAppThemeColor(Microsoft.Maui.Controls.Label.TextColorProperty, (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColor"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColor"]))), (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColorDark"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColorDark"]))));
                    label.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 0);

                    grid.Children.Add(label);

                    Microsoft.Maui.Controls.Grid grid_1 = new Microsoft.Maui.Controls.Grid();

                    grid_1.SetValue(Microsoft.Maui.Controls.View.HorizontalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.End);
                    grid_1.SetValue(Microsoft.Maui.Controls.Grid.ColumnDefinitionsProperty, new Microsoft.Maui.Controls.ColumnDefinitionCollection(
                        [
                            new Microsoft.Maui.Controls.ColumnDefinition(Microsoft.Maui.GridLength.Auto),
                            new Microsoft.Maui.Controls.ColumnDefinition(Microsoft.Maui.GridLength.Auto)
                        ]
                    ));
                    grid_1.SetValue(Microsoft.Maui.Controls.Grid.ColumnSpacingProperty, 10.0);
                    grid_1.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);

                    Microsoft.Maui.Controls.Label label_1 = new Microsoft.Maui.Controls.Label();
                    label_1.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 14.0);
                    label_1.SetValue(Microsoft.Maui.Controls.Label.MarginProperty, new Microsoft.Maui.Thickness(0, 2));
                    label_1.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                    label_1.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("SelectedTuning.Root"));
                    label_1.SetAppThemeColor(Microsoft.Maui.Controls.Label.TextColorProperty, (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColor"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColor"]))), (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColorDark"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["MainTextColorDark"]))));
                    label_1.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 0);

                    grid_1.Children.Add(label_1);

                    Microsoft.Maui.Controls.Label label_2 = new Microsoft.Maui.Controls.Label();
                    label_2.SetValue(Microsoft.Maui.Controls.Label.FontSizeProperty, 14.0);
                    label_2.SetValue(Microsoft.Maui.Controls.Label.MarginProperty, new Microsoft.Maui.Thickness(0, 2));
                    label_2.SetValue(Microsoft.Maui.Controls.View.VerticalOptionsProperty, Microsoft.Maui.Controls.LayoutOptions.Center);
                    label_2.SetBinding(Microsoft.Maui.Controls.Label.TextProperty, new Microsoft.Maui.Controls.Binding("SelectedTuning.Notes"));
                    label_2.SetAppThemeColor(Microsoft.Maui.Controls.Label.TextColorProperty, (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["SecondaryTextColor"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["SecondaryTextColor"]))), (global::Microsoft.Maui.Graphics.Color)((global::Microsoft.Maui.Controls.Application.Current.Resources["SecondaryTextColorDark"]) == null ? default(global::Microsoft.Maui.Graphics.Color) : ((global::Microsoft.Maui.Graphics.Color)(global::Microsoft.Maui.Controls.Application.Current.Resources["SecondaryTextColorDark"]))));
                    label_2.SetValue(Microsoft.Maui.Controls.Grid.ColumnProperty, 1);

                    grid_1.Children.Add(label_2);

                    grid.Children.Add(grid_1);

                    return grid;
                });

                return __template;
            }
            ((global::Microsoft.Maui.Controls.ResourceDictionary)(this.Resources)).Add("TuningGroupTemplate", TuningGroupTemplate());
            this.SetValue(Microsoft.Maui.Controls.VisualElement.BackgroundColorProperty, StaticResource("PageBackgroundColor"));
            global::Microsoft.Maui.Controls.Grid grid_2 = new global::Microsoft.Maui.Controls.Grid() {
                RowDefinitions = new global::Microsoft.Maui.Controls.RowDefinitionCollection(new global::Microsoft.Maui.Controls.RowDefinition[] {
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Auto),
                        new global::Microsoft.Maui.Controls.RowDefinition(global::Microsoft.Maui.GridLength.Star)}),
                RowSpacing = 0d};
            global::Microsoft.Maui.Controls.Grid grid_4 = new global::Microsoft.Maui.Controls.Grid() {
                Padding = new global::Microsoft.Maui.Thickness(10, 10, 10, 0)};
            grid_4.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 0);
            global::Microsoft.Maui.Controls.StackLayout stackLayout = new global::Microsoft.Maui.Controls.StackLayout() {
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Start,
                Orientation = global::Microsoft.Maui.Controls.StackOrientation.Horizontal,
                Spacing = 6d};
            global::GuitarFretboard.Controls.Switch switch1 = new global::GuitarFretboard.Controls.Switch() {
                VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center};
            switch1.SetBinding(global::GuitarFretboard.Controls.Switch.IsToggledProperty, new global::Microsoft.Maui.Controls.Binding("ShowOctaves"));
            stackLayout.Children.Add(switch1);
            global::Microsoft.Maui.Controls.Label label = new global::Microsoft.Maui.Controls.Label() {
                FontSize = 16d};
            label.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            label.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Octaves");
            label.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, StaticResource("MainTextColor"));
            stackLayout.Children.Add(label);
            grid_4.Children.Add(stackLayout);
            global::Microsoft.Maui.Controls.ContentView contentView = new global::Microsoft.Maui.Controls.ContentView() {
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.End};
            global::Microsoft.Maui.Controls.TapGestureRecognizer tapGestureRecognizer_2 = new global::Microsoft.Maui.Controls.TapGestureRecognizer();
            tapGestureRecognizer_2.SetBinding(global::Microsoft.Maui.Controls.TapGestureRecognizer.CommandProperty, new global::Microsoft.Maui.Controls.Binding("CloseCommand"));
            contentView.GestureRecognizers.Add(tapGestureRecognizer_2);
            global::GuitarFretboard.Controls.TintedCachedImage tintedCachedImage = new global::GuitarFretboard.Controls.TintedCachedImage() {
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.End,
                Source = global::GuitarFretboard.Resources.ImageResources.Close};
            tintedCachedImage.SetValue(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, StaticResource("IconStyle"));
            tintedCachedImage.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            contentView.SetValue(global::Microsoft.Maui.Controls.ContentView.ContentProperty, tintedCachedImage);
            grid_4.Children.Add(contentView);
            global::Microsoft.Maui.Controls.Label label_5 = new global::Microsoft.Maui.Controls.Label() {
                FontSize = 20d,
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Center};
            label_5.SetValue(global::Microsoft.Maui.Controls.Label.FontFamilyProperty, StaticResource("MainBoldFont"));
            label_5.SetValue(global::Microsoft.Maui.Controls.Label.TextProperty, "Tunings");
            label_5.SetValue(global::Microsoft.Maui.Controls.Label.TextColorProperty, StaticResource("MainTextColor"));
            label_5.SetValue(global::Microsoft.Maui.Controls.View.VerticalOptionsProperty, global::Microsoft.Maui.Controls.LayoutOptions.Center);
            grid_4.Children.Add(label_5);
            grid_2.Children.Add(grid_4);
            global::GuitarFretboard.Controls.BindableGrid bindableGrid = new global::GuitarFretboard.Controls.BindableGrid() {
                Padding = new global::Microsoft.Maui.Thickness(20, 0d),
                ColumnDefinitions = new global::Microsoft.Maui.Controls.ColumnDefinitionCollection(new global::Microsoft.Maui.Controls.ColumnDefinition[] {
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star),
                        new global::Microsoft.Maui.Controls.ColumnDefinition(global::Microsoft.Maui.GridLength.Star)}),
                ColumnSpacing = 20d};
            bindableGrid.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
            bindableGrid.SetDynamicResource(global::Microsoft.Maui.Controls.View.MarginProperty, "SafeAreaMargin");
            bindableGrid.SetBinding(global::GuitarFretboard.Controls.BindableGrid.ItemsSourceProperty, new global::Microsoft.Maui.Controls.Binding("TuningCategoriesGroups"));
            global::Microsoft.Maui.Controls.DataTemplate TuningCategoryGroupTemplate() {
                global::Microsoft.Maui.Controls.DataTemplate __template = new global::Microsoft.Maui.Controls.DataTemplate(
                    () => ((global::Microsoft.Maui.Controls.DataTemplate)this.Resources["TuningGroupTemplate"]).CreateContent());

                return __template;
            }
            bindableGrid.SetValue(global::GuitarFretboard.Controls.BindableGrid.ItemTemplateProperty, TuningCategoryGroupTemplate());
            grid_2.Children.Add(bindableGrid);
    #pragma warning disable CS0618 // Type or member is obsolete
            global::GuitarFretboard.Controls.RectangleGradient.RectangleGradient rectangleGradient = new global::GuitarFretboard.Controls.RectangleGradient.RectangleGradient {
                HeightRequest = 15d,
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.Start,
                TranslationY = new global::Microsoft.Maui.Controls.OnPlatform<double> {
                    Platforms = {
                            new global::Microsoft.Maui.Controls.On {
                             Platform = new global::System.Collections.Generic.List<string> { "Android" },
                             Value = "-5"}}}};
    #pragma warning restore CS0618 // Type or member is obsolete
            rectangleGradient.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
            rectangleGradient.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "ColorToTransparentVerticalGradientStyle");
            grid_2.Children.Add(rectangleGradient);
    #pragma warning disable CS0618 // Type or member is obsolete
            global::GuitarFretboard.Controls.RectangleGradient.RectangleGradient rectangleGradient_2 = new global::GuitarFretboard.Controls.RectangleGradient.RectangleGradient {
                HeightRequest = 20d,
                HorizontalOptions = global::Microsoft.Maui.Controls.LayoutOptions.FillAndExpand,
                VerticalOptions = global::Microsoft.Maui.Controls.LayoutOptions.End,
                TranslationY = new global::Microsoft.Maui.Controls.OnPlatform<double> {
                    Platforms = {
                            new global::Microsoft.Maui.Controls.On {
                             Platform = new global::System.Collections.Generic.List<string> { "Android" },
                             Value = "2"}}}};
    #pragma warning restore CS0618 // Type or member is obsolete
            rectangleGradient_2.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
            rectangleGradient_2.SetDynamicResource(global::Microsoft.Maui.Controls.VisualElement.StyleProperty, "TransparentToColorVerticalGradientStyle");
            grid_2.Children.Add(rectangleGradient_2);
            global::GuitarFretboard.Controls.LoadingIndicator loadingIndicator = new global::GuitarFretboard.Controls.LoadingIndicator
            {
                ActivityIndicatorTranslationY = -25d
            };
            loadingIndicator.SetValue(global::Microsoft.Maui.Controls.Grid.RowProperty, 1);
            loadingIndicator.SetBinding(global::GuitarFretboard.Controls.LoadingIndicator.IsLoadingProperty, new global::Microsoft.Maui.Controls.Binding("IsBusy"));
            grid_2.Children.Add(loadingIndicator);
            this.SetValue(global::Microsoft.Maui.Controls.ContentPage.ContentProperty, grid_2);
        }

        /// <summary>
        /// Returns null when there is no current application or the key is missing, so the caller
        /// sets null instead of failing.
        /// </summary>
        private static object StaticResource(string key) {
            global::Microsoft.Maui.Controls.Application application = global::Microsoft.Maui.Controls.Application.Current;
            if (application != null && application.Resources.TryGetValue(key, out object value)) {
                return value;
            }
            return null;
        }
    }
}
