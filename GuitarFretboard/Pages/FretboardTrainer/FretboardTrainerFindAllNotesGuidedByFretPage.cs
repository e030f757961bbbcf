/*
 * Declares a page deriving from FretboardTrainerBasePage; it adds no members or behavior.
 */
namespace GuitarFretboard.Pages.FretboardTrainer
{
    class FretboardTrainerFindAllNotesGuidedByFretPage : FretboardTrainerBasePage
    {
        public FretboardTrainerFindAllNotesGuidedByFretPage()
        {
        }

    }

}
