using Microsoft.Maui.Controls;
using GuitarFretboard.Models;
using Microsoft.Maui.Graphics;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTuningPage : BasePage
{
    public SelectTuningPage()
	{
		// Builds the page from its markup; named elements stay null before this.
		InitializeComponent();

		// The templates CreateTuningCategoryView looks up, then one such view per column.
		Resources["TuningTemplate"] = CreateTuningItemTemplate();
		Resources["TuningGroupTemplate"] = LoadDataTemplate();
		BindableLayout.SetItemTemplate(tuningCategoriesColumns, new DataTemplate(CreateTuningCategoryView));
    }
}
