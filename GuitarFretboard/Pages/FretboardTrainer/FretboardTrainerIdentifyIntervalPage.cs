/*
 * Declares a page deriving from FretboardTrainerBasePage; it adds nothing to the base.
 */
namespace GuitarFretboard.Pages.FretboardTrainer
{
    class FretboardTrainerIdentifyIntervalPage : FretboardTrainerBasePage
    {
        public FretboardTrainerIdentifyIntervalPage() : base()
        {
        }
    }
}
