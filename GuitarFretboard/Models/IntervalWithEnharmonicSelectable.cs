namespace GuitarFretboard.Models
{
    /// <summary>
    /// One interval spelling to pick. NameToCompare shows the same interval in a second naming.
    /// </summary>
    class IntervalWithEnharmonicSelectable : Selectable
    {
        private string _name;
        private string _nameToCompare;

        public IntervalWithEnharmonic Interval { get; set; }
        public string Name { get => _name; set => SetProperty(ref _name, value); }
        public string NameToCompare { get => _nameToCompare; set => SetProperty(ref _nameToCompare, value); }
    }
}
