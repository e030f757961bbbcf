using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One answer in a melody trainer pool. Each trainer derives its own answer kind and decides in
    /// Equal which answers count as the same.
    /// </summary>
    abstract class MelodyTrainerAnswer : BindableBase
    {
        private string _name;
        private string _equivalents;

        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string Equivalents { get => _equivalents; set => SetProperty(ref _equivalents, value); }
        /// <summary>
        /// Signed step from the previous note; DirectionType.Harmonic (0) when there is none.
        /// </summary>
        public int Direction { get; set; }
        public bool IsAscending { get; set; }

        public abstract bool Equal(MelodyTrainerAnswer answer);
    }
}
