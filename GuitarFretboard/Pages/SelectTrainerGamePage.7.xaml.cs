/*
 * Lists trainer games in a grid and reacts to taps on grid items. InitializePage binds an
 * anonymous object whose Items list holds one GridItemModel per game. Buttons in the grid carry a
 * GridItemModel as their BindingContext. A game tap opens a modal overview page for a random
 * interval model taken from App.Navigation.
 */
using System;
using System.Collections.Generic;
using FFImageLoading.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using static GuitarFretboard.Globals.StaticFunctions;
using GuitarFretboard.Models;
using GuitarFretboard.Globals;


namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
    public SelectTrainerGamePage()
    {
        InitializeComponent();
    }

    private void InitializePage()
    {
        GameGridView.BindingContext = new
        {
            Items = new List<GridItemModel>
            {
                FretboardIntervalMemory.GetGridItem(),
                IntervalIdentifyMelodicBasic.GetGridItem(),
                AudialIntervalEar.GetGridItem(),
                IntervalEarTrainingIntervallWego.GetGridItem(),
            }
        };
    }
    
    private async void OnGameButtonClicked(object? sender, EventArgs e)
    {
        // Only taps from a Button whose BindingContext is a GridItemModel get through; any other
        // sender is ignored.
        if (sender is Button { BindingContext: GridItemModel gridGameModel })
        {
            var value = App.Navigation.GetRandomModelWithAttributeIndex(0);
            // A null result means no page is pushed.
            if (value != null)
            {
                // The direct cast throws InvalidCastException if the returned model is not a
                // RandomModel<Interval>.
                await Navigation.PushModalAsync(new TrainerGameOverviewPage((RandomModel<Interval>)value));
            }
        }
    }
    
    private async void OnNavigateClicked(object? sender, EventArgs e)
    {
        if (sender is Button button && button.BindingContext is GridItemModel gridGameModel)
        {
            switch (gridGameModel.Navigation)
            {
                case GlobalEnums.MainPages.Intervals:
                    break;
                case GlobalEnums.MainPages.Chords:
                    break;
                case GlobalEnums.MainPages.Scales:
                    break;
            }
        }
    }
    
}
