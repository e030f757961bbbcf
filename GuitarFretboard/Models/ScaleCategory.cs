/*
 * Scale category holding its scales as a list, with a system flag and a system name.
 */
using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    public class ScaleCategory
    {
        public int Id { get; set; }

        public bool IsSystem { get; set; }
        public string Name { get; set; }
        public string SystemName { get; set; }

        public List<ScaleInfo> Scales { get; set; }
    }
}
