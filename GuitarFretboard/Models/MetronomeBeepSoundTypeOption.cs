using GuitarFretboard.Extensions;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// An entry of an action list; the list shows ToString(), the Description of Type.
    /// </summary>
    class MetronomeBeepSoundTypeOption
    {
        public MetronomeBeepSoundType Type { get; set; }

        public override string ToString() => Type.GetDescription();
    }
}
