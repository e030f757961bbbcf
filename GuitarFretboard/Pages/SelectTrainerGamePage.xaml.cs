using GuitarFretboard.Models;
using GuitarFretboard.ViewModels;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Pages;

public partial class SelectTrainerGamePage : BasePage
{
    /// <summary>
    /// The page is built in code: the game list, the options every game shares, then the options
    /// BuildGameOptionsView builds for the selected game, and the start button.
    /// </summary>
    private void InitializeComponent()
    {
        var games = new VerticalStackLayout { Spacing = 6 };
        BindableLayout.SetItemTemplate(games, new DataTemplate(() =>
        {
            var name = new Label { FontAttributes = FontAttributes.Bold };
            name.SetBinding(Label.TextProperty, nameof(TrainerGameCategory.Name));
            var categoryGames = new FlexLayout { Wrap = Microsoft.Maui.Layouts.FlexWrap.Wrap };
            BindableLayout.SetItemTemplate(categoryGames, new DataTemplate(() =>
            {
                var game = OptionButton(nameof(SelectTrainerGamePageViewModel.SelectGameCommand));
                var pro = new Label { Text = "PRO", VerticalOptions = LayoutOptions.Center };
                pro.SetBinding(IsVisibleProperty, nameof(TrainerGame.IsPro));
                return new HorizontalStackLayout { Children = { game, pro } };
            }));
            categoryGames.SetBinding(BindableLayout.ItemsSourceProperty, nameof(TrainerGameCategory.Games));
            return new VerticalStackLayout { Children = { name, categoryGames } };
        }));
        games.SetBinding(BindableLayout.ItemsSourceProperty, nameof(SelectTrainerGamePageViewModel.TrainerGameCategories));

        var fretboardOptions = new VerticalStackLayout
        {
            Children =
            {
                Row("Frets", NumberStepper(nameof(SelectTrainerGamePageViewModel.StartFret), 0, nameof(SelectTrainerGamePageViewModel.NumberOfFrets)),
                    NumberStepper(nameof(SelectTrainerGamePageViewModel.EndFret), 0, nameof(SelectTrainerGamePageViewModel.NumberOfFrets))),
                Row("Strings", NumberStepper(nameof(SelectTrainerGamePageViewModel.StartString), 1, nameof(SelectTrainerGamePageViewModel.NumberOfStrings)),
                    NumberStepper(nameof(SelectTrainerGamePageViewModel.EndString), 1, nameof(SelectTrainerGamePageViewModel.NumberOfStrings))),
            }
        };
        fretboardOptions.SetBinding(IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.IsFretboardGame));

        var scaleOptions = Row("Scale", TextButton(nameof(SelectTrainerGamePageViewModel.ScaleName), nameof(SelectTrainerGamePageViewModel.SelectScaleCommand)),
            TextButton(nameof(SelectTrainerGamePageViewModel.ScaleKeyName), nameof(SelectTrainerGamePageViewModel.SelectScaleKeyCommand)));
        scaleOptions.SetBinding(IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasScaleSelection));

        var timeoutSwitch = new Switch();
        timeoutSwitch.SetBinding(Switch.IsToggledProperty, nameof(SelectTrainerGamePageViewModel.IsAnswerTimeoutEnabled));
        var timeoutStepper = new Stepper { Minimum = 1, Maximum = 60 };
        timeoutStepper.SetBinding(Stepper.ValueProperty, nameof(SelectTrainerGamePageViewModel.AnswerTimeout));
        timeoutStepper.SetBinding(IsEnabledProperty, nameof(SelectTrainerGamePageViewModel.IsAnswerTimeoutEnabled));
        var timeoutOptions = Row("Answer timeout (s)", timeoutSwitch, timeoutStepper);
        timeoutOptions.SetBinding(IsVisibleProperty, nameof(SelectTrainerGamePageViewModel.GameHasAnswerTimeoutSelection));

        var intervalAscendingRadioButton = new RadioButton { Content = "Ascending" };
        intervalAscendingRadioButton.SetBinding(RadioButton.IsCheckedProperty, nameof(SelectTrainerGamePageViewModel.IsIntervalAscending), BindingMode.TwoWay);

        var close = new Button { Text = "Close", HorizontalOptions = LayoutOptions.End };
        close.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.CloseCommand));
        var start = new Button { Text = "Start" };
        start.SetBinding(Button.CommandProperty, nameof(SelectTrainerGamePageViewModel.StartCommand));

        Content = new ScrollView
        {
            Content = new VerticalStackLayout
            {
                Padding = 16,
                Spacing = 12,
                Children = { close, games, fretboardOptions, scaleOptions, timeoutOptions, intervalAscendingRadioButton, BuildGameOptionsView(), start }
            }
        };
    }

    /// <summary>
    /// A button for an item of a list (a game, a note, an interval) that sends the item to the
    /// view model's command; items not selected are dimmed.
    /// </summary>
    private Button OptionButton(string commandName)
    {
        var button = new Button();
        button.SetBinding(Button.TextProperty, "Name");
        button.SetBinding(Button.CommandProperty, new Binding("BindingContext." + commandName, source: this));
        button.SetBinding(Button.CommandParameterProperty, ".");
        button.Triggers.Add(new DataTrigger(typeof(Button))
        {
            Binding = new Binding(nameof(Selectable.IsSelected)),
            Value = false,
            Setters = { new Setter { Property = OpacityProperty, Value = 0.5 } }
        });
        return button;
    }

    private DataTemplate OptionTemplate(string commandName) => new(() => OptionButton(commandName));

    private static Button TextButton(string textPath, string commandPath)
    {
        var button = new Button();
        button.SetBinding(Button.TextProperty, textPath);
        button.SetBinding(Button.CommandProperty, commandPath);
        return button;
    }

    private static Stepper NumberStepper(string valuePath, double minimum, string maximumPath)
    {
        var stepper = new Stepper { Minimum = minimum };
        stepper.SetBinding(Stepper.MaximumProperty, maximumPath);
        stepper.SetBinding(Stepper.ValueProperty, valuePath);
        return stepper;
    }

    /// <summary>
    /// A titled row; a stepper in it gets a label with its value.
    /// </summary>
    private static HorizontalStackLayout Row(string title, params View[] views)
    {
        var row = new HorizontalStackLayout { Spacing = 8, Children = { new Label { Text = title, VerticalOptions = LayoutOptions.Center } } };
        foreach (var view in views)
        {
            row.Children.Add(view);
            if (view is Stepper stepper)
            {
                var value = new Label { VerticalOptions = LayoutOptions.Center };
                value.SetBinding(Label.TextProperty, new Binding(nameof(Stepper.Value), source: stepper));
                row.Children.Add(value);
            }
        }
        return row;
    }
}
