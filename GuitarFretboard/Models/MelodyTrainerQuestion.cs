/*
 * Bindable state of one melody cell: the note played, the expected and given answers, and display
 * flags for selection, highlight and playback. Setting either answer property also raises
 * IsCorrect, so bound views recompute it. IsCorrect is false until both answers are set and
 * otherwise defers to the answer type's Equal.
 */
using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One cell of the melody: the note asked, its correct answer and the answer given.
    /// </summary>
    class MelodyTrainerQuestion : BindableBase
    {
        private MelodyTrainerAnswer _answer;
        private MelodyTrainerAnswer _correctAnswer;
        private NoteOffsetWithOctave _note;
        private string _equivalents;
        private bool _isFirst;
        private bool _isHighlighted;
        private bool _isSelected;
        private bool _isPlaying;

        /// <summary>
        /// Also raises IsCorrect, because IsCorrect reads Answer.
        /// </summary>
        public MelodyTrainerAnswer Answer { get => _answer; set { if (SetProperty(ref _answer, value)) { RaisePropertyChanged(nameof(IsCorrect)); } } }
        public MelodyTrainerAnswer CorrectAnswer { get => _correctAnswer; set { if (SetProperty(ref _correctAnswer, value)) { RaisePropertyChanged(nameof(IsCorrect)); } } }
        /// <summary>
        /// Calls Equal on the given answer with the correct one as its argument, so the given
        /// answer's subclass decides what counts as a match.
        /// </summary>
        public bool IsCorrect => Answer != null && CorrectAnswer != null && Answer.Equal(CorrectAnswer);
        public NoteOffsetWithOctave Note { get => _note; set => SetProperty(ref _note, value); }
        public int[] IndicesOfAnswerOptions { get; set; }
        public string Equivalents { get => _equivalents; set => SetProperty(ref _equivalents, value); }
        public bool IsFirst { get => _isFirst; set => SetProperty(ref _isFirst, value); }
        public bool IsHighlighted { get => _isHighlighted; set => SetProperty(ref _isHighlighted, value); }
        public bool IsSelected { get => _isSelected; set => SetProperty(ref _isSelected, value); }
        public bool IsPlaying { get => _isPlaying; set => SetProperty(ref _isPlaying, value); }
    }
}
