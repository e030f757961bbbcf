namespace GuitarFretboard.Models
{
    /// <summary>
    /// Pattern menu header of one group. Name reads straight through to the group.
    /// </summary>
    class PatternGroupHeader : PatternMenuItem
    {
        private bool _isScoped;

        public FretboardPatternGroup Group { get; set; }
        public string Name => Group.Name;
        public bool IsScoped { get => _isScoped; set => SetProperty(ref _isScoped, value); }

        /// <summary>
        /// Call after renaming the group in place.
        /// </summary>
        public void RaiseNamePropertyChanged() => RaisePropertyChanged(nameof(Name));
    }
}
