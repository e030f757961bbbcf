/*
 * Binds the page's XAML to the trainer game categories held in Mg.Data.
 */
using GuitarFretboard.Models;
using GuitarFretboard.Pages.Helper;

namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage
{
    public SelectTrainerGamePage()
    {
        InitializeComponent();

        // XAML bindings must use the path TrainerGameCategories on this anonymous object.
        BindingContext = new
        {
            TrainerGameCategories = Mg.Data.TrainerGameCategories,
        };
    }
}
