using System.ComponentModel;
using GuitarFretboard.ViewModels.FretboardTrainer;

namespace GuitarFretboard.Pages.FretboardTrainer;

/// <summary>
/// Shared page of the 15 fretboard trainer games; each game's page only names the game.
/// </summary>
public partial class FretboardTrainerBasePage : BasePage
{
    FretboardTrainerBaseViewModel _viewModel;

    public FretboardTrainerBasePage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// The games change markers and masks in place and announce the same list again, which the fretboard
    /// takes as no change, so the announcement redraws it here.
    /// </summary>
    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if (_viewModel != null)
            _viewModel.PropertyChanged -= OnViewModelPropertyChanged;

        _viewModel = BindingContext as FretboardTrainerBaseViewModel;

        if (_viewModel != null)
            _viewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(FretboardTrainerBaseViewModel.Markers) or nameof(FretboardTrainerBaseViewModel.FretLocationOverlays))
            fretboard.InvalidateSurface();
    }

    private void OnZoomGestureEnded() => ((FretboardTrainerBaseViewModel)BindingContext).SaveZoom();
}
