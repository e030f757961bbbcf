/*
 * Holds one trainer answer option for binding: its name plus visibility, highlight and correctness
 * flags, each kept in a backing field and set through SetProperty.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    public class TrainerAnswer : BindableBase
    {
        private bool _isVisible;
        private string _name;
        private bool _isCorrect;
        private bool _isHighlighted;

        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set => SetProperty(ref _isHighlighted, value);
        }

        /// <summary>
        /// IsCorrect and IsHighlighted are independent, and nothing in this class ties one to the
        /// other.
        /// </summary>
        public bool IsCorrect
        {
            get => _isCorrect;
            set => SetProperty(ref _isCorrect, value);
        }
    }
}
