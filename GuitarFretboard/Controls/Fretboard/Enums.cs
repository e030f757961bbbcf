/*
 * Option sets for drawing the fretboard: how locations are overlaid, the inlay style, the shape
 * behind note markers, and where a marker's badge sits and what shape it has.
 */
namespace GuitarFretboard.Controls.Fretboard;

public enum FretboardLocationOverlayType
{
    Fill
}

public enum InlaysType
{
    None,
    Dots,
    HorizontalDots,
    Teeth,
    Thombus,
    VerticalThombus,
    Rectangle,
    RoundedRectangle,
    Trapezium,
    SharkTeeth
}

public enum MarkerBackgroundType
{
    None,
    Circle,
    Capsule,
    Square,
    Rectangle,
    Pie,
    SquarePie,
    CapsulePie,
    RectanglePie
}

public enum MarkerBadgeHorizontalPosition
{
    Left,
    Right
}

public enum MarkerBadgeVerticalPosition
{
    Top,
    Bottom
}

public enum MarkerBadgeBackgroundType
{
    Circle,
    Square
}
