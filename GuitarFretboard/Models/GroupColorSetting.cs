using System.Collections.Generic;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// A colour setting with per-item children (one per string) that can be expanded.
    /// </summary>
    class GroupColorSetting : ColorSetting
    {
        private bool _isExpanded;

        public IEnumerable<ColorSetting> Colors { get; set; }
        public bool IsExpanded { get => _isExpanded; set => SetProperty(ref _isExpanded, value); }
    }
}
