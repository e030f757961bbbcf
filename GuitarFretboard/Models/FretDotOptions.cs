using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// Inlay choice of one fret. The three flags work as a radio group: setting one to true
    /// clears the other two.
    /// </summary>
    class FretDotOptions : BindableBase
    {
        private bool _isOneDot;
        private bool _isTwoDots;
        private bool _isHidden;

        public int Fret { get; set; }

        public bool IsOneDot
        {
            get => _isOneDot;
            set { if (SetProperty(ref _isOneDot, value) && value) { IsTwoDots = false; IsHidden = false; } }
        }

        public bool IsTwoDots
        {
            get => _isTwoDots;
            set { if (SetProperty(ref _isTwoDots, value) && value) { IsOneDot = false; IsHidden = false; } }
        }

        public bool IsHidden
        {
            get => _isHidden;
            set { if (SetProperty(ref _isHidden, value) && value) { IsOneDot = false; IsTwoDots = false; } }
        }
    }
}
