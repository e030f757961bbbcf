/*
 * Builds the notes type settings page in code, binding everything to the page's view model: a
 * header with a close tap, a horizontal list of note types, all-flats and all-sharps toggles,
 * columns of spellings per pitch class, a reset tap and a help note. A loading indicator shares
 * the content row and covers it while busy.
 */
using System.Diagnostics.CodeAnalysis;
using GuitarFretboard.Controls;
using GuitarFretboard.Converters;
using GuitarFretboard.Models;
using GuitarFretboard.Resources;
using GuitarFretboard.ViewModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Internals;

namespace GuitarFretboard.Pages;

public partial class NotesTypeSettingsPage : BasePage
{
	private NotesTypeSettingsPage notesTypeSettingsRoot;

	public NotesTypeSettingsPage()
	{
		// The note templates look the page up by name to reach its view model.
		var nameScope = new NameScope();
		NameScope.SetNameScope(this, nameScope);
		((INameScope)nameScope).RegisterName("notesTypeSettingsRoot", this);

		InitializeComponent();
	}

	private object LoadNotesTypeTemplate()
	{
		var button = new SelectableTextButton();
		// Inside a template the item is the binding context, so the command comes from the page's
		// view model and the item is passed as its parameter.
		button.SetBinding(SelectableTextButton.CommandProperty, new Binding("BindingContext.SelectNotesTypeCommand", source: this));
		button.SetBinding(SelectableTextButton.CommandParameterProperty, ".");
		button.SetBinding(SelectableContentView.IsSelectedProperty, nameof(NotesTypeSelectable.IsSelected));
		button.SetBinding(SelectableTextButton.TextProperty, new Binding(nameof(NotesTypeSelectable.Type), converter: (IValueConverter)GetStaticResource("EnumToDescriptionStringConverter")));
		return button;
	}

	/// <summary>
	/// One column per pitch class, holding its spellings.
	/// </summary>
	private object LoadNoteNameOptionsTemplate()
	{
		var column = new VerticalStackLayout { Spacing = 3D };
		// Each item is itself a list of spellings, so it feeds this column directly.
		column.SetBinding(BindableLayout.ItemsSourceProperty, ".");
		BindableLayout.SetItemTemplate(column, CreateNoteNameTemplate());
		return column;
	}

	[MemberNotNull(nameof(notesTypeSettingsRoot))]
	private void InitializeComponent()
	{
		notesTypeSettingsRoot = this;
		StyleId ??= "notesTypeSettingsRoot";

		var optionsMaxHeightConverter = new ScaleConverter { Scale = 50D };
		Resources = new ResourceDictionary
		{
			{ "EnumToDescriptionStringConverter", new EnumToDescriptionStringConverter() },
			{ "OptionsMaxHeightConverter", optionsMaxHeightConverter },
		};
		SetValue(VisualElement.BackgroundColorProperty, GetStaticResource("PageBackgroundColor"));

		var rootGrid = new Grid
		{
			RowDefinitions = new RowDefinitionCollection(new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Star)),
			RowSpacing = 0D,
		};

		var headerGrid = new Grid { Padding = new Thickness(10D) };
		Grid.SetRow(headerGrid, 0);

		var titleLabel = new Label
		{
			FontSize = 20D,
			HorizontalOptions = LayoutOptions.Center,
			Text = "Notes type settings",
			VerticalOptions = LayoutOptions.Center,
		};
		titleLabel.SetValue(Label.FontFamilyProperty, GetStaticResource("MainBoldFont"));
		titleLabel.SetValue(Label.TextColorProperty, GetStaticResource("MainTextColor"));
		headerGrid.Children.Add(titleLabel);

		var closeButton = new ContentView { HorizontalOptions = LayoutOptions.End };
		var closeTap = new TapGestureRecognizer();
		closeTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NotesTypeSettingsPageViewModel.CloseCommand));
		closeButton.GestureRecognizers.Add(closeTap);
		var closeImage = new TintedCachedImage { Source = ImageResources.Cancel };
		closeImage.SetValue(VisualElement.StyleProperty, GetStaticResource("IconStyle"));
		closeButton.Content = closeImage;
		headerGrid.Children.Add(closeButton);
		rootGrid.Children.Add(headerGrid);

		var contentScrollView = new ScrollView { VerticalScrollBarVisibility = ScrollBarVisibility.Never };
		Grid.SetRow(contentScrollView, 1);
		var contentStack = new StackLayout { Spacing = 20D };

		var notesTypesScrollView = new ScrollView
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			Orientation = ScrollOrientation.Horizontal,
		};
		var notesTypesContainer = new ContentView();
		notesTypesContainer.SetDynamicResource(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "SafeAreaMargin");
		var notesTypesStack = new StackLayout
		{
			Padding = new Thickness(20D, 0D),
			Orientation = StackOrientation.Horizontal,
			Spacing = 10D,
		};
		notesTypesStack.SetBinding(BindableLayout.ItemsSourceProperty, nameof(NotesTypeSettingsPageViewModel.NotesTypes));
		BindableLayout.SetItemTemplate(notesTypesStack, new DataTemplate(LoadNotesTypeTemplate));
		notesTypesContainer.Content = notesTypesStack;
		notesTypesScrollView.Content = notesTypesContainer;
		contentStack.Children.Add(notesTypesScrollView);

		var allButtonsContainer = new ContentView();
		allButtonsContainer.SetDynamicResource(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "SafeAreaMargin");
		var allButtonsStack = new StackLayout
		{
			Padding = new Thickness(20D, 0D),
			Orientation = StackOrientation.Horizontal,
			Spacing = 20D,
		};

		var allFlatsButton = new SelectableTextButton();
		allFlatsButton.SetBinding(SelectableTextButton.CommandProperty, nameof(NotesTypeSettingsPageViewModel.SelectAllFlatsCommand));
		allFlatsButton.SetBinding(SelectableContentView.IsSelectedProperty, nameof(NotesTypeSettingsPageViewModel.IsAllFlats));
		allFlatsButton.SetValue(SelectableTextButton.TextProperty, "All flats");
		allButtonsStack.Children.Add(allFlatsButton);

		var allSharpsButton = new SelectableTextButton();
		allSharpsButton.SetBinding(SelectableTextButton.CommandProperty, nameof(NotesTypeSettingsPageViewModel.SelectAllSharpsCommand));
		allSharpsButton.SetBinding(SelectableContentView.IsSelectedProperty, nameof(NotesTypeSettingsPageViewModel.IsAllSharps));
		allSharpsButton.SetValue(SelectableTextButton.TextProperty, "All sharps");
		allButtonsStack.Children.Add(allSharpsButton);

		allButtonsContainer.Content = allButtonsStack;
		contentStack.Children.Add(allButtonsContainer);

		var notesNamesScrollView = new ScrollView
		{
			HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
			Orientation = ScrollOrientation.Horizontal,
		};
		notesNamesScrollView.SetBinding(VisualElement.HeightRequestProperty,
			new Binding(nameof(NotesTypeSettingsPageViewModel.MaxNoteNameNumberOfOptions), converter: optionsMaxHeightConverter));
		var notesNamesContainer = new ContentView();
		notesNamesContainer.SetDynamicResource(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "SafeAreaMargin");
		var notesNamesStack = new HorizontalStackLayout
		{
			Padding = new Thickness(20D, 0D),
			Spacing = 3D,
		};
		notesNamesStack.SetBinding(BindableLayout.ItemsSourceProperty, nameof(NotesTypeSettingsPageViewModel.NotesNamesOptions));
		BindableLayout.SetItemTemplate(notesNamesStack, new DataTemplate(LoadNoteNameOptionsTemplate));
		notesNamesContainer.Content = notesNamesStack;
		notesNamesScrollView.Content = notesNamesContainer;
		contentStack.Children.Add(notesNamesScrollView);

		var resetSelectionButton = new ContentView { Margin = new Thickness(16D, 0D, 0D, 0D) };
		resetSelectionButton.SetDynamicResource(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "SafeAreaMargin");
		var resetSelectionTap = new TapGestureRecognizer();
		resetSelectionTap.SetBinding(TapGestureRecognizer.CommandProperty, nameof(NotesTypeSettingsPageViewModel.ResetSelectionCommand));
		resetSelectionButton.GestureRecognizers.Add(resetSelectionTap);
		var resetSelectionLabel = new Label
		{
			FontSize = 16D,
			Text = "Reset selection",
		};
		resetSelectionLabel.SetValue(Label.TextColorProperty, GetStaticResource("ActionLabel"));
		resetSelectionButton.Content = resetSelectionLabel;
		contentStack.Children.Add(resetSelectionButton);

		var noteContainer = new ContentView();
		noteContainer.SetDynamicResource(Microsoft.Maui.Controls.Compatibility.Layout.PaddingProperty, "SafeAreaMargin");
		var noteGrid = new Grid
		{
			Padding = new Thickness(20D, 0D, 20D, 20D),
			ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Auto), new ColumnDefinition(GridLength.Star)),
			ColumnSpacing = 10D,
		};

		var noteImage = new TintedCachedImage { Source = ImageResources.School };
		Grid.SetColumn(noteImage, 0);
		noteImage.SetValue(VisualElement.StyleProperty, GetStaticResource("IconStyle"));
		noteGrid.Children.Add(noteImage);

		var noteLabel = new Label
		{
			FontSize = 16D,
			Text = "Note: when \"Correct notes\" switch is turned off on Enharmonic settings (search for the icon on toolbar) the selection of notes here is applied (also outside notes of a scale will be filled in by the notes selected here). These are called Static notes because no matter the intervals of the selected scale the notes will be statically named by the selection above. Usually you won't need anything outside of All flats or All sharps here but the possibilities are there.",
		};
		Grid.SetColumn(noteLabel, 1);
		noteLabel.SetValue(Label.FontFamilyProperty, GetStaticResource("MainFont"));
		noteLabel.SetValue(Label.TextColorProperty, GetStaticResource("SecondaryTextColor"));
		noteGrid.Children.Add(noteLabel);

		noteContainer.Content = noteGrid;
		contentStack.Children.Add(noteContainer);

		contentScrollView.Content = contentStack;
		rootGrid.Children.Add(contentScrollView);

		var loadingIndicator = new LoadingIndicator();
		Grid.SetRow(loadingIndicator, 1);
		loadingIndicator.SetBinding(LoadingIndicator.IsLoadingProperty, nameof(NotesTypeSettingsPageViewModel.IsBusy));
		rootGrid.Children.Add(loadingIndicator);

		Content = rootGrid;
	}

	private object GetStaticResource(string key)
	{
		// Page resources take priority; otherwise the application's are searched, giving null if
		// neither has the key.
		if (Resources.TryGetValue(key, out var value))
		{
			return value;
		}
		return Application.Current?.Resources.TryGetValue(key, out value) == true ? value : null;
	}
}
