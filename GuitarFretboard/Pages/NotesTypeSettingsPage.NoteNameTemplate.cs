/*
 * Builds the data template for one selectable note-name cell on the settings page. Each cell binds
 * its selection state and labels to its own note item, and binds its width and tap command to the
 * page's view model, which it reaches through a named root element. Colors, fonts and the width
 * converter come from resources looked up by key.
 */
using GuitarFretboard.Controls;
using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;
using GuitarFretboard;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages;

public partial class NotesTypeSettingsPage : BasePage
{
	private DataTemplate CreateNoteNameTemplate()
	{
		return new DataTemplate(() =>
		{
			// Inside the template each cell's context is its note item, so the page-level bindings
			// below use this named element as their source to reach the view model.
			object root = this.FindByName("notesTypeSettingsRoot");

			var noteView = new SelectableContentView
			{
				Padding = new Thickness(0),
				HeightRequest = 50
			};
			noteView.SetBinding(SelectableContentView.IsSelectedProperty, nameof(NoteWithEnharmonicSelectable.IsSelected));
			noteView.SetBinding(VisualElement.WidthRequestProperty, new Binding(
				"BindingContext.NotesType",
				converter: FindResource("NotesTypeToSelectableTextButtonWidthConverter") as IValueConverter,
				source: root));

			var tap = new TapGestureRecognizer();
			tap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.SelectNoteNameCommand", source: root));
			// The "." path passes the cell's own note item as the command parameter.
			tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
			noteView.GestureRecognizers.Add(tap);

			var grid = new Grid();

			var nameLabel = new Label
			{
				FontSize = 16,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			nameLabel.SetValue(Label.FontFamilyProperty, FindResource("MainBoldFont"));
			nameLabel.SetBinding(Label.TextProperty, nameof(NoteWithEnharmonicSelectable.Name));
			nameLabel.SetValue(Label.TextColorProperty, FindResource("MainTextColor"));
			grid.Children.Add(nameLabel);

			var enharmonicLabel = new Label
			{
				Padding = new Thickness(0, 0, 5, 0),
				FontSize = 12,
				HorizontalOptions = LayoutOptions.End,
				VerticalOptions = LayoutOptions.End
			};
			enharmonicLabel.SetValue(Label.FontFamilyProperty, FindResource("MainFont"));
			enharmonicLabel.SetBinding(Label.TextProperty, nameof(NoteWithEnharmonicSelectable.EnharmonicEquivalent));
			enharmonicLabel.SetValue(Label.TextColorProperty, FindResource("SecondaryTextColor"));
			grid.Children.Add(enharmonicLabel);

			noteView.Content = grid;
			return noteView;
		});
	}

	/// <summary>
	/// Looks up the page's resources first, then the application's, and returns null when neither
	/// has the key.
	/// </summary>
	private object FindResource(string key)
	{
		if (Resources != null && Resources.TryGetValue(key, out object value))
			return value;
		if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
			return value;
		return null;
	}
}
