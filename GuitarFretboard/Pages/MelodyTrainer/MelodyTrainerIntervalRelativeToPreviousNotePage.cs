/*
 * Adds nothing of its own; the page inherits all of its members from MelodyTrainerBasePage.
 */
namespace GuitarFretboard.Pages.MelodyTrainer;

class MelodyTrainerIntervalRelativeToPreviousNotePage : MelodyTrainerBasePage
{
    public MelodyTrainerIntervalRelativeToPreviousNotePage()
    {
    }
}
