namespace GuitarFretboard.Models
{
    /// <summary>
    /// Pattern menu entry that adds a pattern to Group; also a drop target at the group's end.
    /// </summary>
    class AddPatternItem : PatternMenuItem
    {
        private bool _isDraggedOver;

        public FretboardPatternGroup Group { get; set; }
        public bool IsDraggedOver { get => _isDraggedOver; set => SetProperty(ref _isDraggedOver, value); }
    }
}
