/*
 * Builds the list of data bindings for the scale-palette editing page, with each path naming a
 * property on its view model. The paths cover commands, background and text color selection and
 * linking, the selected interval's colors, alpha/hue/saturation/value components and the busy
 * flag. A fresh array is returned on every call, so each caller gets its own Binding objects.
 */
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;

using Microsoft.Maui.Controls;

using System.Collections.Generic;

namespace GuitarFretboard.Pages
{
    public partial class AddOrEditScalePalettePage : BasePage
    {
        /// <summary>
        /// Paths are built with nameof, so renaming a view model or ScalePaletteInterval property
        /// updates them at compile time instead of leaving a misspelled string to fail silently at
        /// runtime.
        /// </summary>
        static IReadOnlyList<BindingBase> CreatePageBindings()
        {
            // The 21 entries are in a fixed order, and two paths appear twice, each as its own
            // Binding. The two dotted paths go through SelectedScalePaletteInterval to its Color
            // and TextColor properties.
            return new BindingBase[]
            {
                new Binding(nameof(AddOrEditScalePalettePageViewModel.AcceptCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.CloseCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.PaletteColors)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.SelectBackgroundColorCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.IsTextColorSelection)),
                new Binding($"{nameof(AddOrEditScalePalettePageViewModel.SelectedScalePaletteInterval)}.{nameof(ScalePaletteInterval.Color)}"),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.LinkColorCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.IsColorLinked)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.SelectTextColorCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.IsTextColorSelection)),
                new Binding($"{nameof(AddOrEditScalePalettePageViewModel.SelectedScalePaletteInterval)}.{nameof(ScalePaletteInterval.TextColor)}"),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.LinkTextColorCommand)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.IsTextColorLinked)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.SelectedColor)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.LastSelectedColor)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.LastSelectedColor)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.Alpha)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.Hue)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.Saturation)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.Value)),
                new Binding(nameof(AddOrEditScalePalettePageViewModel.IsBusy)),
            };
        }
    }
}
