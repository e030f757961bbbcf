/*
 * An empty subclass; every member it has comes from MelodyTrainerBasePage.
 */
namespace GuitarFretboard.Pages.MelodyTrainer;

class MelodyTrainerDirectionWithIntervalPage : MelodyTrainerBasePage
{
    public MelodyTrainerDirectionWithIntervalPage()
    {
    }
}
