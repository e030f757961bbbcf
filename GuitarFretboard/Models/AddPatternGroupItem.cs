namespace GuitarFretboard.Models
{
    /// <summary>
    /// Pattern menu entry that adds a group.
    /// </summary>
    class AddPatternGroupItem : PatternMenuItem
    {
    }
}
