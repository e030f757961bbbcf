/*
 * Code-behind for a page that creates its own view model in the constructor and routes control
 * events to it. Category and group buttons pass their text, zoom buttons pass a parsed integer
 * parameter, and the highlight border runs its own command. Two sound handlers start playback on
 * the thread pool without awaiting it, so each handler returns at once.
 */
using GuitarFretboard.Logic;
using GuitarFretboard.Logic.Models;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Pages.Popups;
using GuitarFretboard.UIComponents.Animations;
using GuitarFretboard.Utilities;
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls.Shapes;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTuningPage : BasePage
{
    public SelectTuningPage()
    {
        InitializeComponent();

        BindingContext = new SelectTuningPageViewModel();
    }

    private void CategoryButton_Clicked(object? sender, EventArgs e)
    {
        if (BindingContext is SelectTuningPageViewModel viewModel
            && sender is Button button)
        {
            // Octaves are shown only when the button text contains the lowercase word octave, and
            // the match is case-sensitive, so a label reading Octave leaves them off.
            viewModel.ShowOctaves = button.Text.Contains("octave");
            viewModel.CategoryButtonAcronymTapped(button.Text);
        }
    }

    private void GroupButton_Clicked(object? sender, EventArgs e)
    {
        if (BindingContext is SelectTuningPageViewModel viewModel
            && sender is Button button)
        {
            viewModel.GroupButtonAcronymTapped(button.Text);
        }
    }

    private void HighImpactSoundTapping_Tapped(object? sender, EventArgs e)
    {
        SoundController soundController = SoundController.Instance;
        string fileName = SoundController.HighImpactAudioFile;
        float volumePercent = soundController.GetVolumePercent(EnumAudioTypes.ButtonClick);

        Task.Run(() => soundController.PlayWAVFileFromStreamAsync(fileName, volumePercent));
    }

    private void Zoom_Clicked(object? sender, EventArgs e)
    {
        if (BindingContext is not SelectTuningPageViewModel viewModel)
            return;

        // A missing or non-numeric parameter makes TryParse fail and the click is ignored; a
        // parameter of "-1" passes change = -1.
        if (sender is AnimationButton animationButton
            && int.TryParse(animationButton.CommandParameter as string, out int change))
        {
            viewModel.ChangeZoomAmount(change);
            return;
        }
    }

    private void CenterSoundButton_SingleTapped(object? sender, EventArgs e)
    {
        if (sender is not AnimationBorder animationBorder) return;

        var soundController = SoundController.Instance;
        // The tooltip uses the border's background color, or black when that color is null.
        var toolTip = new CustomTooltip(animationBorder.BackgroundColor ?? Colors.Black, "Playing random revert notes. Long press to change in settings.");

        Task.Run(() => soundController.PlayFlairedNotesFromBorderSinglePress(animationBorder, toolTip));
    }

    private void HighlightButton_Tapped(object? sender, EventArgs e)
    {
        if (sender is not AnimationBorder animationBorder)
            return;

        animationBorder.Command?.Execute(null);
    }
}
