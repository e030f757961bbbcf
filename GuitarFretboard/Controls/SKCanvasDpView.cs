using SkiaSharp;
using SkiaSharp.Views.Maui.Controls;

namespace GuitarFretboard.Controls;

/// <summary>
/// A canvas whose drawing code works in device-independent units, the same units as Width,
/// Height and the bindable sizes, while the surface itself is in pixels.
/// </summary>
public class SKCanvasDpView : SKCanvasView
{
	/// <summary>
	/// Pixels per device-independent unit of the main display. Touch locations arrive in pixels,
	/// so dividing them by Density brings them into view units.
	/// </summary>
	public float Density => (float)DeviceDisplay.Current.MainDisplayInfo.Density;

	/// <summary>
	/// Sets the canvas transform to the display density, replacing any transform drawn with so
	/// far (e.g. a zoom), so calling it again before drawing on top starts from view units.
	/// </summary>
	protected void EnsureScaledToDp(SKCanvas canvas)
	{
		canvas.SetMatrix(SKMatrix.CreateScale(Density, Density));
	}
}
