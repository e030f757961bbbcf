using GuitarFretboard.Controls.Keyboard;
using GuitarFretboard.Controls.RecyclerView;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;
using System.Threading;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectScalePage : BasePage
{
    /// <summary>
    /// Static, so one token source is shared by every instance of this page rather than per page.
    /// </summary>
    static CancellationTokenSource CancelTimer { get; set; } = new();

    public SelectScalePage()
    {
        // Must run first so the XAML-named elements such as recyclerView exist before anything
        // uses them.
        InitializeComponent();
    }
}
