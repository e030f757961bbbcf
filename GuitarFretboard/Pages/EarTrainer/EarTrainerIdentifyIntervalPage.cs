/*
 * Empty subclass of EarTrainerBasePage; the shared base page supplies all content.
 */
namespace GuitarFretboard.Pages.EarTrainer;

class EarTrainerIdentifyIntervalPage : EarTrainerBasePage
{
    public EarTrainerIdentifyIntervalPage()
    {
    }
}
