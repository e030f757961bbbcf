/*
 * Declares no members; its behaviour and state are inherited from MelodyTrainerBasePage.
 */
namespace GuitarFretboard.Pages.MelodyTrainer;

class MelodyTrainerIntervalRelativeToRootPage : MelodyTrainerBasePage
{
    public MelodyTrainerIntervalRelativeToRootPage()
    {
    }
}
