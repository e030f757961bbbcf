namespace GuitarFretboard.Models
{
    /// <summary>
    /// One note spelling to pick. Note is null for an empty placeholder slot.
    /// </summary>
    class NoteWithEnharmonicSelectable : Selectable
    {
        private bool _isVisible;
        private string _name;
        private string _enharmonicEquivalent;

        public NoteWithEnharmonic Note { get; set; }
        public bool IsVisible { get => _isVisible; set => SetProperty(ref _isVisible, value); }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string EnharmonicEquivalent { get => _enharmonicEquivalent; set => SetProperty(ref _enharmonicEquivalent, value); }
    }
}
