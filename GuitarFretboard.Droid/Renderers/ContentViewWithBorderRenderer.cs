/*
 * Paints a ContentViewWithBorder's background by hand. It draws a filled rounded rectangle in the
 * element's Color, then, when IsBorderVisible is set, a stroked rounded rectangle in BorderColor
 * on top. CornerRadius and BorderWidth are read in dp and converted to pixels before drawing. A
 * change to any of the five properties that affect drawing invalidates the view, so OnDraw runs
 * again with the new values.
 */
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using GuitarFretboard.Controls;
using GuitarFretboard.Droid.Helpers;
using GuitarFretboard.Droid.Renderers;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ExportRenderer(typeof(ContentViewWithBorder), typeof(ContentViewWithBorderRenderer))]
namespace GuitarFretboard.Droid.Renderers
{
    public class ContentViewWithBorderRenderer : VisualElementRenderer<ContentViewWithBorder>
    {
        public ContentViewWithBorderRenderer(Context context) : base(context)
        {
            // Android view groups skip OnDraw by default; clearing this flag lets the custom
            // background be painted.
            SetWillNotDraw(false);
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);
            if (e.PropertyName == ContentViewWithBorder.IsBorderVisibleProperty.PropertyName
                || e.PropertyName == ContentViewWithBorder.BorderColorProperty.PropertyName
                || e.PropertyName == ContentViewWithBorder.BorderWidthProperty.PropertyName
                || e.PropertyName == ContentViewWithBorder.ColorProperty.PropertyName
                || e.PropertyName == ContentViewWithBorder.CornerRadiusProperty.PropertyName)
            {
                Invalidate();
            }
        }

        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            var cornerRadius = UnitsConverter.DpToPx((float)Element.CornerRadius);

            var paint = new Paint
            {
                AntiAlias = true,
                Color = Element.Color.ToAndroid()
            };
            paint.SetStyle(Paint.Style.Fill);
            // The fill goes first so that the border stroke is drawn over its edge.
            canvas.DrawRoundRect(0, 0, Width, Height, cornerRadius, cornerRadius, paint);

            if (Element.IsBorderVisible)
            {
                var stroke = new Paint
                {
                    AntiAlias = true,
                    Color = Element.BorderColor.ToAndroid(),
                    StrokeWidth = UnitsConverter.DpToPx((float)Element.BorderWidth)
                };
                stroke.SetStyle(Paint.Style.Stroke);

                // A stroke is centred on the rectangle's outline, so about half of its width lies
                // outside the view bounds of 0..Width and 0..Height.
                canvas.DrawRoundRect(0, 0, Width, Height, cornerRadius, cornerRadius, stroke);
            }
        }
    }
}
