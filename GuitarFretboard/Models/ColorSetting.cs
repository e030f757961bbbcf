using GuitarFretboard.ViewModels;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One editable palette colour. SystemName names the palette property it edits.
    /// </summary>
    class ColorSetting : BindableBase
    {
        private Color _color;

        public string Name { get; set; }
        public string SystemName { get; set; }
        public Color Color { get => _color; set => SetProperty(ref _color, value); }
    }
}
