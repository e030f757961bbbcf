/*
 * Builds in code the view for one color item. The view is a 40 by 40 rounded ColorView that shows
 * the bound color. Tapping it sends that color to the page view model's SelectColorCommand, and
 * its border is shown only when the color is white or black.
 */
using GuitarFretboard.Controls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Pages
{
    public partial class AddOrEditFretboardPalettePage : BasePage
    {
        private sealed partial class ColorItemTemplate
        {
            /// <summary>
            /// Builds a new view on each call, so every item gets its own view, triggers and
            /// gesture recognizer.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ColorView colorView = new ColorView();
                // Dynamic resources keep the border and outside mask colors following the current
                // theme's resources.
                colorView.SetDynamicResource(SKCanvasViewWithBorder.BorderColorProperty, "PageBackgroundReverseColor");
                colorView.SetValue(SKCanvasViewWithBorder.CornerRadiusProperty, 10f);
                colorView.SetValue(VisualElement.HeightRequestProperty, 40d);
                colorView.SetValue(View.HorizontalOptionsProperty, LayoutOptions.Center);
                colorView.SetValue(SKCanvasViewWithBorder.IsBorderVisibleProperty, false);
                colorView.SetDynamicResource(SKCanvasViewWithBorder.OutsideBorderMaskColorProperty, "PageBackgroundColor");
                colorView.SetValue(VisualElement.WidthRequestProperty, 40d);
                // The item itself is the color, so a null item or a failed binding shows black.
                colorView.SetBinding(ColorView.ColorProperty, new Binding(".")
                {
                    FallbackValue = Colors.Black,
                    TargetNullValue = Colors.Black
                });

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                // Here the item's binding context is just the color, so the command is found by
                // walking up to the enclosing page and reading its BindingContext.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(
                    "BindingContext.SelectColorCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(AddOrEditFretboardPalettePage))));
                // Passes the tapped item's color as the command parameter.
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                colorView.GestureRecognizers.Add(tapGesture);

                // The border starts hidden; each trigger shows it only while the item equals its
                // color, and hides it again otherwise.
                DataTrigger whiteTrigger = new DataTrigger(typeof(ColorView))
                {
                    Binding = new Binding("."),
                    Value = Colors.White
                };
                whiteTrigger.Setters.Add(new Setter
                {
                    Property = SKCanvasViewWithBorder.IsBorderVisibleProperty,
                    Value = true
                });
                colorView.Triggers.Add(whiteTrigger);

                DataTrigger blackTrigger = new DataTrigger(typeof(ColorView))
                {
                    Binding = new Binding("."),
                    Value = Colors.Black
                };
                blackTrigger.Setters.Add(new Setter
                {
                    Property = SKCanvasViewWithBorder.IsBorderVisibleProperty,
                    Value = true
                });
                colorView.Triggers.Add(blackTrigger);

                return colorView;
            }
        }
    }
}
