/*
 * Builds, in code, the row shown for one group color setting in the palette editor. The row holds
 * a tappable color swatch, the group name, and an arrow that shows or hides an indented list of
 * the group's individual colors. Each element binds to the GroupColorSetting item that is the
 * row's data context. The tap commands reach through Root to the page's own BindingContext. Styles
 * and colors are looked up first in the page resources and then in the application resources, and
 * a missing key throws.
 */
using System.Collections.Generic;
using FFImageLoading.Maui;
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages
{
    public partial class AddOrEditFretboardPalettePage
    {
        private sealed partial class GroupColorSettingTemplate
        {
            /// <summary>
            /// Page whose BindingContext supplies the tap commands and whose Resources are searched
            /// first. It is read during LoadDataTemplate, so it must be set before that call for
            /// the commands and page resources to resolve.
            /// </summary>
            internal AddOrEditFretboardPalettePage Root { get; init; }

            /// <summary>
            /// Returns a new grid on each call. Row 0 holds the swatch (auto width), the name (star
            /// width, taking the remaining space) and the arrow (auto width). Row 1 holds the color
            /// list spanning all three columns.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var grid = new Grid
                {
                    Padding = new Thickness(0, 0, 20, 0),
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(GridLength.Auto),
                    },
                    ColumnSpacing = 20,
                    RowDefinitions =
                    {
                        new RowDefinition(GridLength.Auto),
                        new RowDefinition(GridLength.Auto),
                    },
                    RowSpacing = 0,
                };

                var colorView = new ColorView();
                Grid.SetRow(colorView, 0);
                Grid.SetColumn(colorView, 0);
                colorView.SetValue(SKCanvasViewWithBorder.BorderColorProperty, FindResource("PageBackgroundReverseColor"));
                colorView.SetValue(SKCanvasViewWithBorder.CornerRadiusProperty, 10f);
                colorView.HeightRequest = 40;
                colorView.SetValue(ColorView.IsAlphaProperty, true);
                colorView.SetValue(SKCanvasViewWithBorder.IsBorderVisibleProperty, true);
                // The outside mask uses the page background color so the area beyond the rounded
                // corners blends into the page.
                colorView.SetValue(SKCanvasViewWithBorder.OutsideBorderMaskColorProperty, FindResource("PageBackgroundColor"));
                colorView.VerticalOptions = LayoutOptions.Center;
                colorView.WidthRequest = 40;
                // The binding path is relative to the row's item, so each row shows its own
                // group's color.
                colorView.SetBinding(ColorView.ColorProperty, nameof(GroupColorSetting.Color));

                var colorTap = new TapGestureRecognizer();
                // The row's context is the item, not the view model, so the command path starts
                // from Root's BindingContext. The "." parameter passes the item itself, telling
                // the command which group was tapped.
                colorTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.OpenColorPickerCommand", source: Root));
                colorTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                colorView.GestureRecognizers.Add(colorTap);
                grid.Children.Add(colorView);

                var nameLabel = new Label
                {
                    FontSize = 18,
                };
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, nameof(GroupColorSetting.Name));
                nameLabel.SetValue(Label.TextColorProperty, FindResource("MainTextColor"));
                nameLabel.VerticalOptions = LayoutOptions.Center;
                grid.Children.Add(nameLabel);

                var expanderImage = new TintedCachedImage
                {
                    HorizontalOptions = LayoutOptions.End,
                };
                Grid.SetRow(expanderImage, 0);
                Grid.SetColumn(expanderImage, 2);
                expanderImage.SetValue(CachedImage.SourceProperty, (ImageSource)ImageResources.ArrowDown);
                expanderImage.SetValue(VisualElement.StyleProperty, FindResource("IconStyle"));
                expanderImage.VerticalOptions = LayoutOptions.Center;

                // While IsExpanded matches the trigger value, the arrow is rotated 180 degrees to
                // point up. When the condition stops holding, the trigger restores the previous
                // rotation.
                var expandedTrigger = new DataTrigger(typeof(TintedCachedImage))
                {
                    Binding = new Binding(nameof(GroupColorSetting.IsExpanded)),
                    Value = "true",
                };
                expandedTrigger.Setters.Add(new Setter
                {
                    Property = VisualElement.RotationProperty,
                    Value = 180d,
                });
                expanderImage.Triggers.Add(expandedTrigger);

                // Uses the same Root-relative command and item-parameter pattern as the swatch
                // tap.
                var expanderTap = new TapGestureRecognizer();
                expanderTap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ExpandGroupColorSettingCommand", source: Root));
                expanderTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                expanderImage.GestureRecognizers.Add(expanderTap);
                grid.Children.Add(expanderImage);

                var colorSettingsStackLayout = new StackLayout
                {
                    Padding = new Thickness(20, 10, 0, 0),
                };
                Grid.SetRow(colorSettingsStackLayout, 1);
                Grid.SetColumn(colorSettingsStackLayout, 0);
                Grid.SetColumnSpan(colorSettingsStackLayout, 3);
                // Each entry of the group's Colors is rendered with a shared template from
                // resources.
                colorSettingsStackLayout.SetValue(BindableLayout.ItemTemplateProperty, FindResource("ColorSettingDataTemplate"));
                colorSettingsStackLayout.SetBinding(BindableLayout.ItemsSourceProperty, nameof(GroupColorSetting.Colors));
                // Visibility follows the same IsExpanded flag as the arrow rotation, so the list
                // and the arrow stay in step.
                colorSettingsStackLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(GroupColorSetting.IsExpanded));
                colorSettingsStackLayout.Spacing = 10;
                grid.Children.Add(colorSettingsStackLayout);

                return grid;
            }

            /// <summary>
            /// Page resources take precedence. For example, if "IconStyle" is defined on both the
            /// page and the application, the page's entry is returned.
            /// </summary>
            private object FindResource(string key)
            {
                if (Root != null && Root.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }

                // Application.Current is checked for null; when it is null, the lookup falls
                // through to the exception.
                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }

                // Throwing here makes a missing key fail while the row is being built, instead of
                // leaving a property silently unset.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
