/*
 * Code-behind for a settings page built on BasePage, with its XAML compiled at build time.
 */
using Microsoft.Maui.Controls.Xaml;
using Sentry;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.ViewModels;
using Plugin.InAppBilling;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SettingsPage : BasePage
{
    public SettingsPage()
    {
        // Creates the controls declared in the page's XAML markup.
        InitializeComponent();
    }
}
