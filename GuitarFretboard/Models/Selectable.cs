/*
 * Wraps one selection flag whose setter goes through SetProperty, for binding selection state.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    class Selectable : BindableBase
    {
        private bool _isSelected;

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
