using GuitarFretboard.Data;
using GuitarFretboard.Events;
using GuitarFretboard.Models;
using GuitarFretboard.Utilities;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage: BasePage
{
}
