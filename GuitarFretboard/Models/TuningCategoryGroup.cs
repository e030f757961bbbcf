/*
 * List of CategoryTunings; the second constructor fills it from an existing sequence.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class TuningCategoryGroup : List<CategoryTunings>
    {
        public TuningCategoryGroup()
        {
        }

        public TuningCategoryGroup(IEnumerable<CategoryTunings> collection) : base(collection)
        {            
        }
    }
}
