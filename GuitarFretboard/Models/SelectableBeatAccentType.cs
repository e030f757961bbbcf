/*
 * Bindable beat accent choice whose visibility raises change notifications.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    class SelectableBeatAccentType : BindableBase
    {
        private bool _isVisible;

        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public MetronomeBeatAccentType Type { get; set; }
        /// <summary>
        /// Integer view of Type, casting both ways for bindings that use numbers; values outside
        /// the enum are not checked.
        /// </summary>
        public int Value { get => (int)Type; set => Type = (MetronomeBeatAccentType)value; }
    }
}
