/*
 * A page whose controls come from its XAML markup, compiled at build time; it derives from
 * BasePage and warnings for missing XML doc comments are silenced.
 */
#pragma warning disable 1591

namespace GuitarFretboard.Pages {
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    [global::Microsoft.Maui.Controls.Xaml.XamlFilePathAttribute("Pages\\SelectFretboardPalettePage.xaml")]
    public partial class SelectFretboardPalettePage : global::GuitarFretboard.BasePage {

        public SelectFretboardPalettePage() {
            // Builds the control tree from the markup, so named elements are unset until this
            // runs.
            InitializeComponent();
        }
    }
}
