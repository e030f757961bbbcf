/*
 * Declares a page deriving from FretboardTrainerBasePage whose constructor only runs the base
 * constructor.
 */
namespace GuitarFretboard.Pages.FretboardTrainer
{
    class FretboardTrainerFindAllNotesStartGuidedByFretPage : FretboardTrainerBasePage
    {
        public FretboardTrainerFindAllNotesStartGuidedByFretPage() : base()
        {
        }
    }
}
