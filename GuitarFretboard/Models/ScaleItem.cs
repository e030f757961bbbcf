namespace GuitarFretboard.Models
{
    /// <summary>
    /// Scale menu entry whose Name and IntervalsString read straight through to Scale.
    /// </summary>
    class ScaleItem : SelectScaleMenuItem
    {
        private bool _isBeingDragged;
        private bool _isDraggedOver;

        public ScaleInfo Scale { get; set; }
        public string Name => Scale.Name;
        public string IntervalsString => Scale.IntervalsString;
        /// <summary>
        /// Also raises CanDrop, because CanDrop reads IsBeingDragged.
        /// </summary>
        public bool IsBeingDragged { get => _isBeingDragged; set { if (SetProperty(ref _isBeingDragged, value)) { RaisePropertyChanged(nameof(CanDrop)); } } }
        public bool IsDraggedOver { get => _isDraggedOver; set => SetProperty(ref _isDraggedOver, value); }
        /// <summary>
        /// Only favourite scales can be dragged or dropped onto. The dragged item is never its own
        /// drop target.
        /// </summary>
        public bool CanDrag => Scale.IsFavorite;
        public bool CanDrop => Scale.IsFavorite && !IsBeingDragged;

        // We expose these property change raising publicly to be used by FavoriteScaleMenuPopupView to update a particular
        // item after a notation language change. Doing it on OnAppearing event does not seem to be enough, some items not
        // updated whe opening the popup for a second time.
        public void RaiseNameUpdated() => RaisePropertyChanged(nameof(Name));
        public void RaiseIntervalsStringUpdated() => RaisePropertyChanged(nameof(IntervalsString));
    }
}
