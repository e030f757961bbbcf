/*
 * Gives the item type, nested inside the page's private selection scope, a public constructor that
 * takes no arguments.
 */
using Microsoft.Maui.ApplicationModel;
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls;
using GuitarFretboard.Socket.Pages;
using GuitarFretboard.Socket.Views.Home;
using GuitarFretboard.Support;

namespace GuitarFretboard.Pages;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class SelectTrainerGamePage : BasePage
{
    private sealed partial class GameSelectionScope
    {
        internal sealed partial class GameSelectionItem
        {
            /// <summary>
            /// The body is empty, so an item can be created without any input.
            /// </summary>
            public GameSelectionItem()
            {
            }
        }
    }
}
