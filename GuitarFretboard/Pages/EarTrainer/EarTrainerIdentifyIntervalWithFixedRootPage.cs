/*
 * Adds nothing to EarTrainerBasePage, which supplies this page's entire content.
 */
namespace GuitarFretboard.Pages.EarTrainer;

class EarTrainerIdentifyIntervalWithFixedRootPage : EarTrainerBasePage
{
    public EarTrainerIdentifyIntervalWithFixedRootPage()
    {
    }
}
