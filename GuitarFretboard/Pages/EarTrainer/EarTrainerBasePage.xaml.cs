namespace GuitarFretboard.Pages.EarTrainer;

/// <summary>
/// Shared page of the three ear trainer games; each game's page only names the game.
/// </summary>
public partial class EarTrainerBasePage : BasePage
{
    public EarTrainerBasePage()
    {
        InitializeComponent();
    }
}
