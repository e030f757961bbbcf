using GuitarFretboard.ViewModels.FretboardTrainer;

namespace GuitarFretboard.Pages.FretboardTrainer;

/// <summary>
/// Shared page of the 15 fretboard trainer games; each game's page only names the game.
/// </summary>
public partial class FretboardTrainerBasePage : BasePage
{
    public FretboardTrainerBasePage()
    {
        InitializeComponent();
    }

    private void OnZoomGestureEnded() => ((FretboardTrainerBaseViewModel)BindingContext).SaveZoom();
}
