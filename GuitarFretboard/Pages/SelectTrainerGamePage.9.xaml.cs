/*
 * Page code-behind that builds its XAML layout, runs shared initialization, and offers a back
 * command.
 */
using GuitarFretboard.Services;
using GuitarFretboard.Models;
using System.Windows.Input;
using GuitarFretboard.Models.Common;
using static MauiMTAdmob.Common.EnumCommon;
using Microsoft.Maui.Controls;
using GuitarFretboard.Pages.CreatorsPages;

namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage {
	public SelectTrainerGamePage()
	{
		InitializeComponent();
		this.Initialize();
	}
	/// <summary>
	/// Each read creates a new Command, which pops this page off the navigation stack with
	/// animation.
	/// </summary>
	public ICommand NavigateBackCommand => new Command(async () => await Navigation.PopAsync(true));
}
