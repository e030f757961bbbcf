using GuitarFretboard.ViewModels.Popups;

namespace GuitarFretboard.Pages.Popups;

public partial class MetronomePopup : BasePopup
{
    public MetronomePopup()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The picker has already written the new accent into its item; the view model then copies
    /// every accent into the metronome and saves them.
    /// </summary>
    private void OnBeatAccentChanged(object sender, EventArgs e)
    {
        ((MetronomePopupViewModel)BindingContext).BeatAccentChangedCommand.Execute(((Picker)sender).BindingContext);
    }
}
