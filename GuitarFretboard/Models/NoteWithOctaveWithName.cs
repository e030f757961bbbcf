using GuitarFretboard.ViewModels;

namespace GuitarFretboard.Models
{
    /// <summary>
    /// One tuning row: the string's note, its octave and display name, all changed in place.
    /// </summary>
    class NoteWithOctaveWithName : BindableBase
    {
        private NoteWithEnharmonicAndOctave _note;
        private int _octave;
        private string _name;

        public NoteWithEnharmonicAndOctave Note { get => _note; set => SetProperty(ref _note, value); }
        public int Octave { get => _octave; set => SetProperty(ref _octave, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
    }
}
