/*
 * Trainer answer subtype that adds no data; its type alone marks it as a timeout answer.
 */
namespace GuitarFretboard.Models
{
    class TimeoutTrainerAnswer : TrainerAnswer
    {
        public TimeoutTrainerAnswer()
        {
        }
    }
}
