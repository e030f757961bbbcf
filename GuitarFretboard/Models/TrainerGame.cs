/*
 * Selectable trainer game entry with its type, name, description, icon and pro flag.
 */
namespace GuitarFretboard.Models
{
    class TrainerGame : Selectable
    {
        public TrainerGameType Type { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Icon { get; set; }
        public bool IsPro { get; set; }
    }
}
