/*
 * Describes a marker drawn at a fretboard location: its text, fill, border and colors, an optional
 * badge with its own text, placement, background and border, optional pie colors, and optional
 * opacities for blending with the board color.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Controls.Fretboard;

public class Marker : FretboardLocation
{
    public bool IsVisible { get; set; }
    public string Text { get; set; }
    public MarkerBackgroundType Background { get; set; }
    public bool IsBorderVisible { get; set; }
    public bool IsBadgeVisible { get; set; }
    public MarkerBadgeBackgroundType BadgeBackground { get; set; }
    public string BadgeText { get; set; }
    public MarkerBadgeHorizontalPosition BadgeHorizontalPosition { get; set; }
    public MarkerBadgeVerticalPosition BadgeVerticalPosition { get; set; }
    public Color BadgeBackgroundColor { get; set; }
    public bool IsBadgeBorderVisible { get; set; }
    public Color BadgeTextColor { get; set; }
    public bool IsTextBackground { get; set; }
    public Color TextBackgroundColor { get; set; }
    public IEnumerable<Color> PieColors { get; set; }
    public double? BlendWithBoardColor { get; set; }
    public double? BadgeBlendWithBoardColorOpacity { get; set; }

    /// <summary>
    /// Only these members have explicit defaults: a visible marker body shows black text on a white
    /// fill with black border colors. Every other member starts at its type default, so badges and
    /// text backgrounds stay off unless set.
    /// </summary>
    public bool IsTextVisible { get; set; } = true;
    public Color TextColor { get; set; } = Colors.Black;
    public bool IsFillVisible { get; set; } = true;
    public Color Color { get; set; } = Colors.White;
    public Color BorderColor { get; set; } = Colors.Black;
    public Color BadgeBorderColor { get; set; } = Colors.Black;
}
