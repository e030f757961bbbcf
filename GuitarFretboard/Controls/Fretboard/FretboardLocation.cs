/*
 * Defines a fretboard position as a string index plus a fret, and an overlay at such a position
 * that adds a type, a color and a visibility flag.
 */
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics.Text;

namespace GuitarFretboard.Controls.Fretboard;

public class FretboardLocation
{
	public int String { get; set; }
	public int Fret { get; set; }
}

public class FretboardLocationOverlay : FretboardLocation
{
	public FretboardLocationOverlayType Type { get; set; }
	public Color Color { get; set; }

	public bool IsVisible { get; set; }
}
