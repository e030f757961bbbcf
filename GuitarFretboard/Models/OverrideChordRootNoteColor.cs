using GuitarFretboard.ViewModels;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One triad row whose root note colour can be overridden. SystemName is its settings key.
    /// </summary>
    class OverrideChordRootNoteColor : BindableBase
    {
        private string _name;
        private bool _override;
        private Color _color;

        public bool IsSystem { get; set; }
        public bool IsCustom { get; set; }
        public bool IsPro { get; set; }
        public string SystemName { get; set; }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public bool Override { get => _override; set => SetProperty(ref _override, value); }
        public Color Color { get => _color; set => SetProperty(ref _color, value); }
    }
}
