namespace GuitarFretboard.Models
{
    /// <summary>
    /// Scale menu entry closing the favourites; also a drop target at their end.
    /// </summary>
    class AddFavoriteScaleItem : SelectScaleMenuItem
    {
        private bool _isDraggedOver;

        public bool IsDraggedOver { get => _isDraggedOver; set => SetProperty(ref _isDraggedOver, value); }
    }
}
