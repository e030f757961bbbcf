/*
 * Empty derived page whose members all come from MelodyTrainerBasePage.
 */
namespace GuitarFretboard.Pages.MelodyTrainer;

class MelodyTrainerNotesPage : MelodyTrainerBasePage
{
    public MelodyTrainerNotesPage()
    {
    }
}
