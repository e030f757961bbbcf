using GuitarFretboard.Models;
using GuitarFretboard.Models.DB;
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage
{
}
