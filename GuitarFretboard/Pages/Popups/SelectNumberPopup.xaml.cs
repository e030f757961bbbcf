/*
 * Lays out a popup's number grid from its view model: when a binding context arrives, equal-share
 * rows and columns are created from the view model's Rows and Columns counts, and its Numbers
 * become the grid's items.
 */
using GuitarFretboard.ViewModels.Popups;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace GuitarFretboard.Pages.Popups;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectNumberPopup : BasePopup
{
    public SelectNumberPopup()
    {
        InitializeComponent();
    }

    protected override void OnBindingContextChanged()
    {
        base.OnBindingContextChanged();

        if (BindingContext != null)
        {
            // The cast throws if a context of any other type is bound.
            var vm = (SelectNumberPopupViewModel)BindingContext;

            // New collections replace the previous definitions, so rebinding does not add to
            // earlier rows or columns.
            var rows = new RowDefinitionCollection();
            for(int i = 0; i < vm.Rows; i++)
            {
                rows.Add(new RowDefinition { Height = GridLength.Star });
            }
            numbersGrid.RowDefinitions = rows;
            var columns = new ColumnDefinitionCollection();
            for(int i = 0; i < vm.Columns; i++)
            {
                columns.Add(new ColumnDefinition { Width = GridLength.Star });
            }
            numbersGrid.ColumnDefinitions = columns;

            numbersGrid.ItemsSource = vm.Numbers;
        }
    }
}
