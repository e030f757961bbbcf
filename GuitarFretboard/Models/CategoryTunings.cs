using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// The tunings of one category, listed under that category.
    /// </summary>
    class CategoryTunings : List<Tuning>
    {
        public TuningCategory Category { get; set; }
    }
}
