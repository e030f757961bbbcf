/*
 * Code-behind for a message popup built on BasePopup, whose layout comes from its XAML file, which
 * is compiled at build time because of the XamlCompilation attribute.
 */
namespace GuitarFretboard.Pages.Popups
{
    using System.Linq.Expressions;
    using System.Runtime.CompilerServices;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Controls.Xaml;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Graphics;
    using GuitarFretboard.ViewModels.Popups;
    
    [global::Microsoft.Maui.Controls.Xaml.XamlCompilationAttribute(global::Microsoft.Maui.Controls.Xaml.XamlCompilationOptions.Compile)]
    public partial class MessagePopup : BasePopup
    {
        
        public MessagePopup()
        {
            // Builds the elements declared in the matching XAML; without this call the popup's
            // content would not exist.
            this.InitializeComponent();
        }
    }
}
