/*
 * Builds the view for one scale in the list: a two-column Grid with a tappable stack of labels
 * (root note, scale name, intervals) and a badge column. Bindings on item properties such as
 * RootNoteName or Scale.Name resolve against the item's own BindingContext. The command, the
 * root-note width and the intervals visibility instead bind through the object named
 * selectScalePageRoot, reaching the page's BindingContext. ResolvePageRoot runs before any of
 * those bindings are created. It and ResolveStaticResource throw KeyNotFoundException when a name
 * or key cannot be found.
 */
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace GuitarFretboard.Pages
{
    public partial class SelectScalePage : BasePage
    {
        private sealed partial class abt
        {
            internal object LoadDataTemplate()
            {
                // A fresh scope for this item; it is attached to the root Grid below and is also
                // the first scope ResolvePageRoot searches.
                NameScope itemScope = new NameScope();
                // Resolved up front because three of the bindings below use it as their source.
                object pageRoot = ResolvePageRoot(itemScope);

                // The star column gives the text all remaining width, and the fixed 30-unit column
                // holds the badge.
                Grid root = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Star),
                        new ColumnDefinition(new GridLength(30d))
                    },
                    ColumnSpacing = 0d
                };
                NameScope.SetNameScope(root, itemScope);

                VerticalStackLayout textStack = new VerticalStackLayout
                {
                    Padding = new Thickness(0d, 2.5),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(textStack, 0);

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // The command comes from the page's BindingContext, not the item. The "."
                // parameter passes the item itself, so the command receives the tapped scale.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.SelectScaleWithRootCommand", source: pageRoot));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                // Only the text stack carries the gesture, so this recognizer does not cover the
                // badge column.
                textStack.GestureRecognizers.Add(tapGesture);

                // The Auto column sizes to the root-note label, and the star column gives the
                // scale name the rest.
                Grid titleGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition(GridLength.Auto),
                        new ColumnDefinition(GridLength.Star)
                    },
                    ColumnSpacing = 5d
                };

                Label rootNoteLabel = new Label();
                Grid.SetColumn(rootNoteLabel, 0);
                rootNoteLabel.SetValue(Label.FontFamilyProperty, ResolveStaticResource("MainBoldFont"));
                rootNoteLabel.SetValue(Label.FontSizeProperty, 16d);
                // The width depends only on the page's NotesType, so every item gets the same
                // minimum width for its root-note label.
                rootNoteLabel.SetBinding(VisualElement.MinimumWidthRequestProperty,
                    new Binding("BindingContext.NotesType",
                        converter: (IValueConverter)ResolveStaticResource("NotesTypeToScaleRootTextWidthConverter"),
                        source: pageRoot));
                rootNoteLabel.SetBinding(Label.TextProperty, new Binding("RootNoteName"));
                rootNoteLabel.SetValue(Label.TextColorProperty, ResolveStaticResource("MainTextColor"));
                titleGrid.Children.Add(rootNoteLabel);

                Label scaleNameLabel = new Label();
                Grid.SetColumn(scaleNameLabel, 1);
                scaleNameLabel.SetValue(Label.FontSizeProperty, 16d);
                scaleNameLabel.SetBinding(Label.TextProperty, new Binding("Scale.Name"));
                scaleNameLabel.SetValue(Label.TextColorProperty, ResolveStaticResource("MainTextColor"));
                titleGrid.Children.Add(scaleNameLabel);

                textStack.Children.Add(titleGrid);

                Label intervalsLabel = new Label();
                intervalsLabel.SetValue(Label.FontSizeProperty, 14d);
                intervalsLabel.SetBinding(Label.TextProperty, new Binding("Scale.IntervalsString"));
                intervalsLabel.SetValue(Label.TextColorProperty, ResolveStaticResource("SecondaryTextColor"));

                // Visibility needs both values, combined by the AllTrueMultiValueConverter
                // resource: the page's ShowScaleIntervals and this item's IntervalsString passed
                // through ObjectToBoolConverter.
                MultiBinding intervalsVisibility = new MultiBinding
                {
                    Converter = (IMultiValueConverter)ResolveStaticResource("AllTrueMultiValueConverter")
                };
                intervalsVisibility.Bindings.Add(new Binding("BindingContext.ShowScaleIntervals", source: pageRoot));
                intervalsVisibility.Bindings.Add(new Binding("Scale.IntervalsString",
                    converter: (IValueConverter)ResolveStaticResource("ObjectToBoolConverter")));
                intervalsLabel.SetBinding(VisualElement.IsVisibleProperty, intervalsVisibility);
                textStack.Children.Add(intervalsLabel);

                root.Children.Add(textStack);

                GuitarFretboard.Controls.Badge proBadge = new GuitarFretboard.Controls.Badge();
                Grid.SetColumn(proBadge, 1);
                proBadge.SetValue(View.MarginProperty, new Thickness(0d, 2.5));
                // The badge column keeps its 30 units even when the badge is hidden.
                proBadge.SetBinding(VisualElement.IsVisibleProperty, new Binding("Scale.IsPro"));
                proBadge.SetValue(VisualElement.TranslationYProperty, 0.5);
                proBadge.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
                root.Children.Add(proBadge);

                return root;
            }

            /// <summary>
            /// Searches the item scope, then _scope44, _scope5 and _scope0 in that order, and
            /// returns the first non-null match. A null scope is skipped by the null-conditional
            /// call.
            /// </summary>
            private object ResolvePageRoot(NameScope itemScope)
            {
                INameScope[] scopes = new INameScope[] { itemScope, _scope44, _scope5, _scope0 };
                foreach (INameScope scope in scopes)
                {
                    object found = scope?.FindByName("selectScalePageRoot");
                    if (found != null)
                        return found;
                }
                throw new KeyNotFoundException("Can not find the object referenced by selectScalePageRoot");
            }

            /// <summary>
            /// Checks each entry of parentValues in order, then the application resources, and
            /// returns the first value found under the key.
            /// </summary>
            private object ResolveStaticResource(string key)
            {
                foreach (object parent in parentValues)
                {
                    // Entries that are not VisualElements, or that have no Resources, are skipped.
                    if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                        return value;
                }
                // Application.Current may be null, in which case this fallback is skipped and the
                // method throws.
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object applicationValue))
                    return applicationValue;
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
