/*
 * Page whose constructor only loads its XAML-defined content through InitializeComponent.
 */
namespace GuitarFretboard.Pages
{
    public partial class AddOrEditScalePage : BasePage
    {
        public AddOrEditScalePage()
        {
            InitializeComponent();
        }
    }
}
