/*
 * Empty EarTrainerBasePage subclass; layout and behaviour come from the base page.
 */
namespace GuitarFretboard.Pages.EarTrainer;

class EarTrainerIdentifyNotePage : EarTrainerBasePage
{
    public EarTrainerIdentifyNotePage()
    {
    }
}
