/*
 * Builds the visual for a row that adds a favorite scale: a Grid that runs a command on tap and
 * takes part in drag and drop, with a thin line at the top and a label below it. Commands are read
 * from the page's BindingContext through the stored page element, and their parameters come from
 * the row's own BindingContext. Colors are looked up in the page's resources first and then in the
 * application's.
 */
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages
{
    public partial class SelectScalePage : GuitarFretboard.Pages.BasePage
    {
        private sealed class AddFavoriteScaleTemplate
        {
            /// <summary>
            /// The page element is used as the binding source for the commands and for resource
            /// lookup. It may be null, which FindResource checks for.
            /// </summary>
            private readonly VisualElement selectScalePageRoot;

            public AddFavoriteScaleTemplate(VisualElement selectScalePageRoot)
            {
                this.selectScalePageRoot = selectScalePageRoot;
            }

            /// <summary>
            /// Builds and returns a new Grid on every call, with its gesture recognizers and
            /// children attached.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var root = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill
                };

                var tapGestureRecognizer = new TapGestureRecognizer();
                // Because the source is the page element, the path "BindingContext.…" reads the
                // page's view model, not the row's item.
                tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.AddFavoriteScaleCommand", source: selectScalePageRoot));
                root.GestureRecognizers.Add(tapGestureRecognizer);

                var dropGestureRecognizer = new DropGestureRecognizer
                {
                    AllowDrop = true
                };
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandProperty,
                    new Binding("BindingContext.AddFavoriteScaleDragLeaveCommand", source: selectScalePageRoot));
                // "." passes the row's own BindingContext as the command parameter, so the handler
                // gets the item being dragged over.
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragLeaveCommandParameterProperty, new Binding("."));
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandProperty,
                    new Binding("BindingContext.AddFavoriteScaleDragOverCommand", source: selectScalePageRoot));
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DragOverCommandParameterProperty, new Binding("."));
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandProperty,
                    new Binding("BindingContext.AddFavoriteScaleDropCommand", source: selectScalePageRoot));
                dropGestureRecognizer.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, new Binding("."));
                root.GestureRecognizers.Add(dropGestureRecognizer);

                var draggedOverLine = new BoxView
                {
                    HeightRequest = 2,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Start
                };
                // The line shows only while the row item's IsDraggedOver is true, and it sits at
                // the top of the Grid.
                draggedOverLine.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsDraggedOver"));
                // SetValue stores the color found at load time, so later changes to that resource
                // do not reach this line.
                draggedOverLine.SetValue(BoxView.ColorProperty, FindResource("ItemDraggedOverLineColor"));
                root.Children.Add(draggedOverLine);

                var label = new Label
                {
                    Margin = new Microsoft.Maui.Thickness(0, 2.5),
                    FontSize = 16,
                    Text = "+ Add favorite scale"
                };
                label.SetValue(Label.TextColorProperty, FindResource("ActionLabel"));
                root.Children.Add(label);

                return root;
            }

            private object FindResource(string key)
            {
                // A key found in neither dictionary is not handled here.
                if (selectScalePageRoot != null && selectScalePageRoot.Resources.TryGetValue(key, out var value))
                    return value;
                return Application.Current.Resources[key];
            }
        }
    }
}
