using GuitarFretboard.Core;
using GuitarFretboard.Dialogs;
using GuitarFretboard.ViewModels;
using GuitarFretboard.UserControls;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotesTypeSettingsPage : BasePage
    {

    }
}
