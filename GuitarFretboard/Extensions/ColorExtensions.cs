/*
 * Turns a MAUI color's HSL reading into HSV value and saturation, and blends two colors linearly
 * by channel.
 */
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Extensions;

static class ColorExtensions
{
	public static float GetValueOfHSV(this Color color)
	{
		// Here c is S·min(L, 1−L); for L 0.25 and S 0.8, c is 0.2, giving value 0.45.
		var c = color.GetSaturation() * (color.GetLuminosity() < 0.5 ? color.GetLuminosity() : 1 - color.GetLuminosity());
		return color.GetLuminosity() + c;
	}
	
	public static float GetSaturationOfHSV(this Color color)
	{
		var c = color.GetSaturation() * (color.GetLuminosity() < 0.5 ? color.GetLuminosity() : 1 - color.GetLuminosity());
		if (c == 0)
		{
			return 0;
		}
		return (2 * c) / (color.GetLuminosity() + c);
	}

	/// <summary>
	/// Only red, green and blue are blended; neither input's alpha is carried over.
	/// </summary>
	public static Color InterpolateTo(this Color a, Color b, double t)
	{
		return Color.FromRgb(
			LinearInterpolation(a.Red, b.Red, t),
			LinearInterpolation(a.Green, b.Green, t),
			LinearInterpolation(a.Blue, b.Blue, t)
		);
	}

	private static double LinearInterpolation(double a, double b, double t)
	{
		return a * (1d - t) + b * t;
	}
}
