using GuitarFretboard.Controls;
using GuitarFretboard.Controls.Fretboard;
using GuitarFretboard.Data;
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;
using GuitarFretboard.Tools;
using Sentry;
using System.Runtime.CompilerServices;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectFretboardPalettePage : BasePage
{
}
