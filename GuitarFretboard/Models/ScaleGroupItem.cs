/*
 * Scale menu entry that stands for a category rather than a scale.
 */
namespace GuitarFretboard.Models
{
    class ScaleGroupItem : SelectScaleMenuItem
    {
        public ScaleCategory Category { get; set; }
    }
}
