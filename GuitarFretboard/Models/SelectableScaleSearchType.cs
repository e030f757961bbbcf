/*
 * Selectable wrapper for a scale search type.
 */
using System;

namespace GuitarFretboard.Models
{
    class SelectableScaleSearchType : Selectable
    {
        public ScaleSearchType Type { get; set; }
    }
}
