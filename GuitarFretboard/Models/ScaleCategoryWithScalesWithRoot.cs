/*
 * A scale category paired with its scales, each scale bound to a root note.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class ScaleCategoryWithScalesWithRoot
    {
        public ScaleCategory Category { get; set; }
        public IEnumerable<ScaleInfoWithRoot> ScalesWithRoot { get; set; }
    }
}
