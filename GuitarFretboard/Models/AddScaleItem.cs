namespace GuitarFretboard.Models
{
    /// <summary>
    /// Scale menu entry that adds a custom scale.
    /// </summary>
    class AddScaleItem : SelectScaleMenuItem
    {
    }
}
