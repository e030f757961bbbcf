namespace GuitarFretboard.Models
{
    /// <summary>
    /// Main menu entry. Icon is an image resource url.
    /// </summary>
    class MenuItem
    {
        public MenuAction Action { get; set; }
        public string Name { get; set; }
        public string Icon { get; set; }
    }
}
