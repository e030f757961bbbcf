/*
 * SQLite row that marks a scale as a favorite by ScaleId and places it in the favorites list by
 * Order.
 */
using SQLite;

namespace GuitarFretboard.Models.Database
{
    class FavoriteScale
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public int ScaleId { get; set; }
        public int Order { get; set; }
    }
}
