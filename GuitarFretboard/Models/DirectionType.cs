namespace GuitarFretboard.Models
{
    /// <summary>
    /// Special values of MelodyTrainerAnswer.Direction.
    /// </summary>
    static class DirectionType
    {
        public const int Harmonic = 0;
    }
}
