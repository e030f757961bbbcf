namespace GuitarFretboard.Pages.Popups;

/// <summary>
///     Popup page that provides options for generating snapshots of the guitar fretboard
///     with customizable parameters such as resolution and snapshot type.
/// </summary>
public partial class SnapshotPopup : BasePopup
{
    public SnapshotPopup()
    {
        // Loads the XAML; its compiled bindings expect a SnapshotPopupViewModel binding context.
        InitializeComponent();
    }
}
