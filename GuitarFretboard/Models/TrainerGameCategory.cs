/*
 * A named group of trainer games.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    class TrainerGameCategory
    {
        public string Name { get; set; }
        public IEnumerable<TrainerGame> Games { get; set; }
    }
}
