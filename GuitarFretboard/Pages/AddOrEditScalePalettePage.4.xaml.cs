/*
 * Constructs the page and loads the layout declared in its XAML.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Resources.Localization;
using GuitarFretboard.ViewModels;
using SkiaSharp.Views.Maui.Controls;
using Color = Microsoft.Maui.Graphics.Color;
using Point = Microsoft.Maui.Graphics.Point;

namespace GuitarFretboard.Pages
{
    public partial class AddOrEditScalePalettePage : BasePage
    {
        public AddOrEditScalePalettePage()
        {
            // Named XAML elements stay null until this call runs, so it must come before any code
            // that uses them.
            InitializeComponent();
        }
    }
}
