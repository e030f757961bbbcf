using GuitarFretboard.Models;
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

/// <summary>
/// A popup that shows a list of focus selections to load from.
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LoadFocusSelectionPopup : BasePopup
{
    /// <summary>
    /// Initializes a new instance of the <see cref="LoadFocusSelectionPopup"/> class.
    /// </summary>
    public LoadFocusSelectionPopup() => InitializeComponent();
}
