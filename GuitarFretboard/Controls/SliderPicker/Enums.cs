namespace GuitarFretboard.Controls.SliderPicker;

/// <summary>
/// default(SliderMode) is Value, and Range and ValueInRange are 1 and 2.
/// </summary>
internal enum SliderMode
{
    Value,
    Range,
    ValueInRange
}

/// <summary>
/// Butt is 0, so an unset LineCap has no cap.
/// </summary>
internal enum LineCap
{
    /// <summary>
    /// The line does not end in a cap
    /// </summary>
    Butt,

    /// <summary>
    /// The line ends in a rounded cap
    /// </summary>
    Round,

    /// <summary>
    /// The line ends in a square cap
    /// </summary>
    Square
}

/// <summary>
/// Circle is 0, so an unset HandleShape is Circle.
/// </summary>
internal enum HandleShape
{
    Circle,
    Square
}

internal enum TickMarkShape
{
    /// <summary>
    /// Tick marks are drawn as lines
    /// </summary>
    Line,

    /// <summary>
    /// Tick marks are drawn as circles
    /// </summary>
    Circle
}

internal enum LabelType
{
    /// <summary>
    /// Label for a major tick mark
    /// </summary>
    Tick,

    /// <summary>
    /// Label for the central value
    /// </summary>
    Value,

    /// <summary>
    /// Label for the minimum range value
    /// </summary>
    StartRange,

    /// <summary>
    /// Label for the maximum range value
    /// </summary>
    EndRange
}
