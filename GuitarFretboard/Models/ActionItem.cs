namespace GuitarFretboard.Models
{
    /// <summary>
    /// One row of the action list. The row shows Action's ToString(); IsLast hides the separator.
    /// </summary>
    class ActionItem
    {
        public object Action { get; set; }
        public bool IsLast { get; set; }
    }
}
