/*
 * Page whose constructor builds its XAML-declared layout; it derives from BasePage.
 */
using GuitarFretboard.ViewModels.MelodyTrainer;

namespace GuitarFretboard.Pages.MelodyTrainer;

public partial class MelodyTrainerBasePage : BasePage
{
    public MelodyTrainerBasePage()
    {
        InitializeComponent();
    }
}
