/*
 * Backs the trainer-selection page by seeding three root-note pickers and a pitch list from the
 * instrument constants, and by turning button presses into game starts. A button's parameter
 * string picks an action from a table keyed by game mode. The command first clears stored settings
 * and game state. The chosen action then saves a settings object through GameModelDataStore and
 * broadcasts a start message over MessagingCenter, so listeners for that message find the settings
 * already saved. Unknown or null parameters only clear the stores.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using GuitarFretboard.Models;
using GuitarFretboard.util;
using GuitarFretboard.util.data;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Storage;

namespace GuitarFretboard.ViewModels;

public class SelectTrainerGameViewModel : BaseViewModel
{
    private NoteWithEnharmonicSelectableList _trainerRootNote;
    private NoteWithEnharmonicSelectableList _nameThatNoteRootNote;
    private NoteWithEnharmonicSelectableList _chooseStringRootNote;
    private InstrumentConstantsReader _instrumentConstantsReader;

    /// <summary>
    /// Each picker gets its own NoteList over the same default pitch list, covering frets 0 through
    /// 23, and starts selected.
    /// </summary>
    public SelectTrainerGameViewModel(InstrumentConstantsReader instrumentConstantsReader)
    {
        _instrumentConstantsReader = instrumentConstantsReader;
        PitchList = _instrumentConstantsReader.DefaultPitchList;
        TrainerRootNote = new NoteWithEnharmonicSelectableList(
            new NoteList(_instrumentConstantsReader.DefaultPitchList)
            {
                Fragment = Fragment.Frets, StartingFret = 0, EndingFret = 23
            }, isSelected: true);
        NameThatNoteRootNote = new NoteWithEnharmonicSelectableList(
            new NoteList(_instrumentConstantsReader.DefaultPitchList)
            {
                Fragment = Fragment.Frets, StartingFret = 0, EndingFret = 23
            }, isSelected: true);
        ChooseStringRootNote = new NoteWithEnharmonicSelectableList(
            new NoteList(_instrumentConstantsReader.DefaultPitchList)
            {
                Fragment = Fragment.Frets, StartingFret = 0, EndingFret = 23
            }, isSelected: true);
    }
    
    /// <summary>
    /// A new Command is built on every read of this property, and its parameter is matched as a
    /// string against the mode keys.
    /// </summary>
    public ICommand OnButtonClickedCommand
    {
        get => new Command(async (selectedButtonCommandParam) =>
        {
            // Clearing happens before the lookup, so even an unmatched parameter wipes the stored
            // settings and game data.
            GameSettingsDataStore.DeleteAllData();
            GameModel.DeleteAllData();

            Dictionary<string, Func<Task>> actions = new()
            {
                { 
                    SharedData.CHORDS_GAME_MODE,
                    async () =>
                    {
                        GameModel.DeleteAllData();
                        // The settings are awaited into the store before the message is sent, so a
                        // listener that reads GameModelDataStore on receipt sees them.
                        await GameModelDataStore.AddItemAsync(new GameSettingsDataStore().GetGameSettings);
                        MessagingCenter.Send<string>(SharedData.START_CHORDS_GAME_MESSAGE, SharedData.START_CHORDS_GAME_MESSAGE);
                    }
                },
                {
                    SharedData.CHORDS_SURVIVAL_GAME_MODE,
                    async () =>
                    {
                        GameModel.DeleteAllData();
                        GameSettingsDataStore gameSettingsDataStore = new GameSettingsDataStore();
                        // Survival mode stores the chord-survival settings instead of the default
                        // game settings, then sends its own start message.
                        await GameModelDataStore.AddItemAsync(gameSettingsDataStore.GetChordSurvivalGameSettings);
                        MessagingCenter.Send<string>(SharedData.START_CHORDS_SURVIVAL_GAME_MSG, SharedData.START_CHORDS_SURVIVAL_GAME_MSG);
                    }
                },
            };

            // A null parameter becomes an empty string, which matches no key, so no action runs.
            if (actions.TryGetValue(selectedButtonCommandParam?.ToString() ?? string.Empty, out Func<Task> action))
            {
                await action();
            }
        });
    }

    public string InstrumentName
    {
        // Read from preferences on every access and not announced through OnPropertyChanged, so a
        // changed preference shows only when the binding re-reads it; falls back to "Guitar" when
        // nothing is stored.
        get => Preferences.Default.Get("SelectedInstrumentName", "Guitar");
    }

    public NoteWithEnharmonicSelectableList TrainerRootNote
    {
        get => _trainerRootNote;
        set
        {
            _trainerRootNote = value;
            OnPropertyChanged();
        }
    }
    
    public NoteWithEnharmonicSelectableList NameThatNoteRootNote
    {
        get => _nameThatNoteRootNote;
        set
        {
            _nameThatNoteRootNote = value;
            OnPropertyChanged();
        }
    }
    
    public NoteWithEnharmonicSelectableList ChooseStringRootNote
    {
        get => _chooseStringRootNote;
        set
        {
            _chooseStringRootNote = value;
            OnPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike the root-note properties, the pitch list is held through GetValue/SetValue on this
    /// bindable property instead of a backing field.
    /// </summary>
    public static readonly BindableProperty PitchListProperty = BindableProperty.Create(
        nameof(PitchList), typeof(List<string>), typeof(SelectTrainerGameViewModel));

    public List<string> PitchList
    {
        get => (List<string>)GetValue(PitchListProperty);
        set => SetValue(PitchListProperty, value);
    }
}
