/*
 * Declares a page deriving from FretboardTrainerBasePage; all of its behavior comes from that
 * base.
 */
namespace GuitarFretboard.Pages.FretboardTrainer
{
    class FretboardTrainerFindAllNotesGuidedByStringPage : FretboardTrainerBasePage
    {
        public FretboardTrainerFindAllNotesGuidedByStringPage()
        {
        }

    }
}
