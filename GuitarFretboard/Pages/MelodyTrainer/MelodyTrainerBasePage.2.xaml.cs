using GuitarFretboard.Extensions;
using GuitarFretboard.Helpers;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Pages.SoundTrainer;
using GuitarFretboard.ViewModels.MelodyTrainer;
using Plugin.InAppBilling;

namespace GuitarFretboard.Pages.MelodyTrainer;

public partial class MelodyTrainerBasePage : BasePage
{
}
