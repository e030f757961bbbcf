using GuitarFretboard.Extensions;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// An entry of an action list; the list shows ToString(), the Description of Type.
    /// </summary>
    class IntervalEquivalentTypeOption
    {
        public IntervalEquivalentType Type { get; set; }

        public override string ToString() => Type.GetDescription();
    }
}
