/*
 * Holds the display settings of one fretboard string: visibility, gauge, color, dashed style and a
 * muted-cross mark with its own color.
 */
namespace GuitarFretboard.Controls.Fretboard;

class FretboardString
{
	public bool IsVisible { get; set; }
	public float Gauge { get; set; }
	public Color Color { get; set; }
	public bool IsDashed { get; set; }

	public bool IsMutedCrossVisible { get; set; }
	public Color MutedCrossColor { get; set; }
}
