using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One answer button; the answer it shows changes with the selected cell.
    /// </summary>
    class MelodyTrainerAnswerOption : BindableBase
    {
        private MelodyTrainerAnswer _answer;
        private bool _isVisible;

        public MelodyTrainerAnswer Answer { get => _answer; set => SetProperty(ref _answer, value); }
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
    }
}
