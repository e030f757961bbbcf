/*
 * Record pairing a scale id with a sort position, plus its own Id.
 */
namespace GuitarFretboard.Models
{
    class FavoriteScale
    {
        public int Id { get; set; }
        public int ScaleId { get; set; }
        public int Order { get; set; }
    }
}
