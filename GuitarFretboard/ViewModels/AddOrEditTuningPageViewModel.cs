/*
 * Backs a page that creates a custom tuning or edits an existing one, where the user sets a name,
 * an instrument, a string count and a note and octave for each string. Initialize loads a passed
 * tuning for editing or copies a reference tuning; otherwise the constructor's six-string default
 * stays. Picking a note, octave or string count opens a popup, and the choice comes back through
 * OnNavigatedTo, which updates the bound rows in place or resizes the list. StringNotes shows the
 * highest string first, while stored tunings and the default table run lowest first, so lists are
 * reversed on load and on save. Accept saves through the tuning service, deletes patterns tied to
 * the tuning when an edit changes its open notes, and returns the tuning id to the previous page.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;

namespace GuitarFretboard.ViewModels
{
    class AddOrEditTuningPageViewModel : BaseViewModel
    {
        private readonly ITuningService _tuningService;
        private readonly IDialogsService _dialogsService;
        private readonly ISettingsService _settingsService;
        private readonly IFretboardPatternService _fretboardPatternService;

        private string _name;
        private int _numberOfStrings;
        /// <summary>
        /// Choices offered in the string-count popup, built by CreateMany from the maximum string
        /// count constant.
        /// </summary>
        private IEnumerable<int> _numberOfStringsOptions = IEnumerableExtensions.CreateMany(i => i + 1, AppConstants.MaxNumberOfStrings);
        /// <summary>
        /// Octave choices 0 through 7 for the octave popup.
        /// </summary>
        private IEnumerable<int> _octavesOptions = new List<int> { 0, 1, 2, 3, 4, 5, 6, 7 };
        public IEnumerable<NoteWithOctaveWithName> _stringNotes;
        /// <summary>
        /// Set only when editing; a non-null value is what makes Accept update instead of add.
        /// </summary>
        private Tuning _tuning;
        bool _isEditMode;

        private Instrument _instrument;
        private NotesType _notesType;

        /// <summary>
        /// Default open notes for each string count: row n-1 holds n notes, lowest string first, so
        /// row 5 is E2 A2 D3 G3 B3 E4 for six strings. Each row is parsed once when the view model
        /// is built.
        /// </summary>
        private readonly List<NoteWithEnharmonicAndOctave>[] _defaultTunings = new string[]
        {
            "E2",
            "E2 A2",
            "E2 A2 D3",
            "E1 A1 D2 G2",
            "B0 E1 A1 D2 G2",
            "E2 A2 D3 G3 B3 E4",
            "B1 E2 A2 D3 G3 B3 E4",
            "F#1 B1 E2 A2 D3 G3 B3 E4",
            "C#1 F#1 B1 E2 A2 D3 G3 B3 E4",
            "F#2 G#2 A#2 C2 E2 A2 D3 G3 B3 E4",
            "A#1 C2 D2 D#2 F2 G2 C3 F3 A#3 D4 G4",
            "B0 E1 G#1 B1 E2 F#2 G#2 B2 E3 G#3 D#4 F#4",
            "A1 B1 C2 D2 E2 F2 G2 A2 D3 F3 A3 D4 F4",
            "E0 B0 E1 G#1 B1 E2 F#2 G#2 B2 E3 G#3 D#4 F#4 G#4",
        }.Select(x => NoteWithEnharmonicAndOctaveExtensions.DeserializeNotesWithEnharmonicsAndOctave(x)).ToArray();

        /// <summary>
        /// Parallel to _defaultTunings: entry n-1 is the instrument that goes with the n-string
        /// default, so both arrays must keep the same length and order.
        /// </summary>
        private Instrument[] _defaultTuningInstruments = new Instrument[]
        {
            Instrument.Guitar, Instrument.Guitar, Instrument.Guitar, Instrument.Bass,
            Instrument.Bass, Instrument.Guitar, Instrument.Guitar, Instrument.Guitar,
            Instrument.Guitar, Instrument.Guitar, Instrument.Guitar, Instrument.Guitar,
            Instrument.Guitar, Instrument.Guitar,
        };

        public AddOrEditTuningPageViewModel(INavigationService navigationService, ITelemetryService telemetryService,
            ITuningService tuningService, IDialogsService dialogsService, ISettingsService settingsService,
            IFretboardPatternService fretboardPatternService) : base(navigationService, telemetryService)
        {
            _tuningService = tuningService;
            _dialogsService = dialogsService;
            _settingsService = settingsService;
            _fretboardPatternService = fretboardPatternService;

            // Set before SetDefaultTuning, because converting each note to a row reads NotesType
            // to build its display name.
            NotesType = _settingsService.NotesType;

            // Six strings is the starting state; Initialize replaces it when a tuning or reference
            // tuning is passed.
            NumberOfStrings = 6;
            SetDefaultTuning(NumberOfStrings);

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand);
            AcceptCommand = new LockDelayAsyncCommand(ExecuteAcceptCommand);
            SelectNumberOfStringsCommand = new LockDelayAsyncCommand(ExecuteSelectNumberOfStringsCommand);
            SelectNoteCommand = new LockDelayAsyncCommand<NoteWithOctaveWithName>(ExecuteSelectNoteCommand);
            SelectOctaveCommand = new LockDelayAsyncCommand<NoteWithOctaveWithName>(ExecuteSelectOctaveCommand);
            SelectInstrumentCommand = new LockDelayAsyncCommand(ExecuteSelectInstrumentCommand);
            SetDefaultTuningCommand = new LockCommand(ExecuteSetDefaultTuningCommand);
        }

        public LockDelayAsyncCommand CloseCommand { get; }
        public LockDelayAsyncCommand AcceptCommand { get; }
        public LockDelayAsyncCommand SelectNumberOfStringsCommand { get; }
        public LockDelayAsyncCommand<NoteWithOctaveWithName> SelectNoteCommand { get; }
        public LockDelayAsyncCommand<NoteWithOctaveWithName> SelectOctaveCommand { get; }
        public LockDelayAsyncCommand SelectInstrumentCommand { get; set; }
        public LockCommand SetDefaultTuningCommand { get; set; }

        public override string ScreenName => "Add or edit tuning";

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public bool IsEditMode
        {
            get { return _isEditMode; }
            set { SetProperty(ref _isEditMode, value); }
        }

        public Instrument Instrument
        {
            get { return _instrument; }
            set { SetProperty(ref _instrument, value); }
        }

        public int NumberOfStrings
        {
            get { return _numberOfStrings; }
            set { SetProperty(ref _numberOfStrings, value); }
        }

        public IEnumerable<NoteWithOctaveWithName> StringNotes
        {
            get { return _stringNotes; }
            set { SetProperty(ref _stringNotes, value); }
        }

        public NotesType NotesType
        {
            get { return _notesType; }
            set { SetProperty(ref _notesType, value); }
        }

        public override void Initialize(NavigationParameters parameters)
        {
            base.Initialize(parameters);
            // Under "tuning" the page edits that object; under "referenceTuning" it only copies
            // notes and instrument, leaving _tuning null and Name empty, so Accept adds a new
            // tuning.
            if (parameters.TryGetValue("tuning", out Tuning tuning))
            {
                _tuning = tuning;
                IsEditMode = true;
                Name = _tuning.Name;
                NumberOfStrings = _tuning.StringNotes.Count();
                SetDefaultTuning(NumberOfStrings);
                // Stored notes run lowest first; reversing puts the highest string at the top of
                // the list, matching the default layout.
                StringNotes = _tuning.StringNotes.Reverse().Select(NoteWithOctaveToNoteWithOctaveWithName).ToList();
                Instrument = _tuning.Instrument;
            }
            else if (parameters.TryGetValue("referenceTuning", out Tuning referenceTuning))
            {
                NumberOfStrings = referenceTuning.StringNotes.Count();
                StringNotes = referenceTuning.StringNotes.Reverse().Select(NoteWithOctaveToNoteWithOctaveWithName).ToList();
                Instrument = referenceTuning.Instrument;
            }
        }

        public override async void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Popup results arrive only when returning to this page, and the parameter keys tell
            // which popup sent them.
            if (parameters.NavigationMode == NavigationMode.Back)
            {
                // The note popup sends back the row it was opened for. That row is changed in
                // place, so its Note object, which Accept later collects, gets the new pitch and
                // spelling while its octave stays.
                if (parameters.TryGetValue("note", out NoteWithEnharmonic note)
                    && parameters.TryGetValue("returnBackObject", out NoteWithOctaveWithName returnObj))
                {
                    returnObj.Note.Note = note.Note;
                    returnObj.Note.Enharmonic = note.Enharmonic;
                    returnObj.Name = NotesType.GetNameForNote(note);
                }
                // One number popup serves both octaves and string count: a row as returnBackObject
                // means an octave choice, and the marker string means a string-count choice.
                if (parameters.TryGetValue("number", out int number))
                {
                    if (parameters.TryGetValue("returnBackObject", out NoteWithOctaveWithName note2))
                    {
                        // Both the inner note and the row's own Octave are set, so the saved value
                        // and the displayed value agree.
                        note2.Note.Octave = number;
                        note2.Octave = number;
                    }
                    else if (parameters.TryGetValue("returnBackObject", out string returnObjName)
                        && returnObjName == "numberOfStringsPicker")
                    {
                        // Picking the current count does nothing.
                        if (NumberOfStrings != number)
                        {
                            string message = GetChangeNumberOfStringsMessage(NumberOfStrings, number);
                            bool response = await _dialogsService.ShowConfirmation("Change number of strings", message,
                                "Set default", "Keep current");
                            if (response)
                            {
                                _telemetryService.TrackAction("SetDefaultTuningOnStringsNumberSwitch");
                                NumberOfStrings = number;
                                SetDefaultTuning(number);
                            }
                            else
                            {
                                _telemetryService.TrackAction("KeepTuningOnStringsNumberSwitch");
                                // Declining keeps the present notes and asks which end to trim or
                                // extend.
                                if (NumberOfStrings > number)
                                {
                                    int diff = NumberOfStrings - number;
                                    string removeLowStringsOption = $"Remove {diff} low {GetStringWord(diff)}";
                                    string removeHighStringsOption = $"Remove {diff} high {GetStringWord(diff)}";
                                    string option = await _dialogsService.ShowActionList(new[] { removeLowStringsOption, removeHighStringsOption });
                                    // Assigned before trimming because the low-string branch takes
                                    // NumberOfStrings items, which must already be the new count.
                                    // For 6 to 4 strings (E4 B3 G3 D3 A2 E2), removing high skips
                                    // E4 B3, and removing low keeps E4 B3 G3 D3.
                                    NumberOfStrings = number;
                                    if (option == removeHighStringsOption)
                                    {
                                        StringNotes = StringNotes.Skip(diff).ToList();
                                    }
                                    else if (option == removeLowStringsOption)
                                    {
                                        StringNotes = StringNotes.Take(NumberOfStrings).ToList();
                                    }
                                }
                                else if (NumberOfStrings < number)
                                {
                                    int diff = number - NumberOfStrings;
                                    string addLowStringsOption = $"Add {diff} low {GetStringWord(diff)}";
                                    string addHighStringsOption = $"Add {diff} high {GetStringWord(diff)}";
                                    string option = await _dialogsService.ShowActionList(new[] { addLowStringsOption, addHighStringsOption });
                                    // Works on a copy and assigns it only at the end, after the
                                    // count is updated. Added strings take their notes from the
                                    // default row for the new count, not from the current tuning.
                                    var currentNotes = StringNotes.ToList();
                                    if (option == addLowStringsOption)
                                    {
                                        // The list runs high to low, so appending from the top
                                        // index down puts the lowest note last. For example,
                                        // going from 4 to 6 strings appends A2 and then E2 below
                                        // them, giving ... A2 E2.
                                        for (int i = diff - 1; i >= 0; i--)
                                        {
                                            currentNotes.Add(NoteWithOctaveToNoteWithOctaveWithName(_defaultTunings[number - 1][i]));
                                        }
                                    }
                                    else if (option == addHighStringsOption)
                                    {
                                        // NumberOfStrings still holds the old count here, so this
                                        // inserts default notes old..number-1 from the new count's
                                        // row at the top, the last one highest.
                                        for (int i = NumberOfStrings; i < number; i++)
                                        {
                                            // For 4 to 6 strings with the row E2 A2 D3 G3 B3 E4,
                                            // i=4 inserts B3 at the top, then i=5 inserts E4 above
                                            // it.
                                            currentNotes.Insert(0, NoteWithOctaveToNoteWithOctaveWithName(_defaultTunings[number - 1][i]));
                                        }
                                    }
                                    NumberOfStrings = number;
                                    StringNotes = currentNotes;
                                }
                                else
                                {
                                    // Not reached in practice, since the enclosing branch runs
                                    // only when the counts differ.
                                    throw new NotSupportedException("Cannot happen. Check whether number of strings has changed is done before this if condition");
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the confirmation text; for 6 to 4 it asks whether to set the default for a 4
        /// strings instrument or keep the setup and remove 2 low or high strings.
        /// </summary>
        private string GetChangeNumberOfStringsMessage(int oldValue, int newValue)
        {
            if (oldValue > newValue)
            {
                int diff = oldValue - newValue;
                return $"Set default tuning for {newValue} {GetStringWord(newValue)} instrument?\nOR\nKeep current setup and remove {diff} low or high {GetStringWord(diff)}?";
            }
            int diff1 = newValue - oldValue;
            return $"Set default tuning for {newValue} {GetStringWord(newValue)} instrument?\nOR\nKeep current setup and add {diff1} low or high {GetStringWord(diff1)}?";
        }

        /// <summary>
        /// Only exactly 1 takes the singular; 0 and larger counts get "strings".
        /// </summary>
        private string GetStringWord(int numberOfStrings) => numberOfStrings == 1 ? "string" : "strings";

        private async Task ExecuteAcceptCommand()
        {
            // Whitespace-only names are rejected as well as empty ones, and nothing is saved.
            if (String.IsNullOrWhiteSpace(Name))
            {
                await _dialogsService.ShowMessage("Error", "Name is required");
                return;
            }
            bool edit = _tuning != null;
            // Reverses the rows back to lowest-first storage order and keeps only their note
            // objects.
            var stringNotes = StringNotes.Reverse().Select(x => x.Note).ToList();
            // Only an edit that changes the count, pitch, spelling or octave of a string puts
            // patterns at risk; renaming or changing the instrument skips this block.
            if (edit && AnyNotesChanged(_tuning.StringNotes, stringNotes))
            {
                if (await _fretboardPatternService.AnyPatternsForTuning(_tuning.Id))
                {
                    bool answer = await _dialogsService.ShowConfirmation("Confirmation",
                        "Tuning open notes have been changed which makes all patterns added for this tuning invalid and they will be removed.\n\nProceed?",
                        "YES", "NO");
                    // Declining returns before anything is saved, so the tuning and its patterns
                    // stay as they were.
                    if (!answer)
                    {
                        return;
                    }

                    // Selected pattern ids are cleared only when the edited tuning is the selected
                    // one, so the settings do not keep ids of the patterns about to be deleted.
                    if (_settingsService.SelectedTuningId == _tuning.Id)
                    {
                        _settingsService.CleanSelectedPatternIds();
                    }

                    await _fretboardPatternService.DeleteGroupsWithPatternsForTuning(_tuning.Id);
                }
            }

            if (!edit)
            {
                _tuning = new Tuning();
            }

            // Captured before StringNotes is replaced below, since the count check after the
            // update needs the old list.
            var initialStringNotes = edit ? _tuning.StringNotes : null;

            _tuning.Name = Name;
            _tuning.StringNotes = stringNotes;
            _tuning.Instrument = Instrument;
            
            if (!edit)
            {
                await _tuningService.AddTuningIntoCustomCategory(_tuning);
            }
            else
            {
                await _tuningService.UpdateTuning(_tuning);
                // When the selected tuning's string count changes, the trainer range is reset to
                // cover every string, 1 through the new count.
                if (_settingsService.SelectedTuningId == _tuning.Id && initialStringNotes.Count() != stringNotes.Count)
                {
                    _settingsService.TrainerStartString = 1;
                    _settingsService.TrainerEndString = _stringNotes.Count();
                }
            }
            _telemetryService.TrackProperty("TuningAddedOrEdited", NoteWithEnharmonicAndOctaveExtensions.Serialize(_tuning.StringNotes));
            // The previous page receives the saved tuning's id under "tuningAddedOrModified".
            NavigationParameters parameters = new NavigationParameters
            {
                { "tuningAddedOrModified", _tuning.Id }
            };
            await _navigationService.GoBackAsync(parameters);
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync();
        }

        private async Task ExecuteSelectNumberOfStringsCommand()
        {
            // The "numberOfStringsPicker" marker comes back as returnBackObject, and it is how
            // OnNavigatedTo tells this result from an octave pick; the options appear in a 4 by 4
            // grid.
            NavigationParameters parameters = new NavigationParameters
            {
                { "returnBackObject", "numberOfStringsPicker" },
                { "numbers", _numberOfStringsOptions },
                { "rows", 4 },
                { "columns", 4 },
                { NavigatedFromScreenName, ScreenName },
            };
            await _navigationService.NavigateAsync("SelectNumberPopup", parameters);
        }

        /// <summary>
        /// Passes the row itself so the note popup can hand it back for an in-place update.
        /// </summary>
        private async Task ExecuteSelectNoteCommand(NoteWithOctaveWithName note)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                { "returnBackObject", note },
                { NavigatedFromScreenName, ScreenName },
            };
            await _navigationService.NavigateAsync("SelectNotePopup", parameters);
        }

        private async Task ExecuteSelectInstrumentCommand()
        {
            // Offers only Guitar and Bass; the chosen text is parsed back to the enum by its name.
            string[] options = new string[] { Instrument.Guitar.ToString(), Instrument.Bass.ToString() };
            string selectedOption = await _dialogsService.ShowActionList(options, true);
            // A null or empty choice leaves the instrument as it was.
            if (!String.IsNullOrEmpty(selectedOption))
            {
                Instrument = (Instrument)Enum.Parse(typeof(Instrument), selectedOption);
            }
        }

        /// <summary>
        /// Passing the row as returnBackObject makes the returned number an octave for that string.
        /// </summary>
        private async Task ExecuteSelectOctaveCommand(NoteWithOctaveWithName noteInfo)
        {
            NavigationParameters parameters = new NavigationParameters
            {
                { "returnBackObject", noteInfo },
                { "numbers", _octavesOptions },
                { NavigatedFromScreenName, ScreenName },
            };
            await _navigationService.NavigateAsync("SelectNumberPopup", parameters);
        }

        /// <summary>
        /// Resets notes and instrument to the default for the current count, keeping the name and
        /// count.
        /// </summary>
        private void ExecuteSetDefaultTuningCommand()
        {
            _telemetryService.TrackAction("SetDefaultTuning");
            SetDefaultTuning(NumberOfStrings);
        }

        /// <summary>
        /// Compares two lowest-first lists position by position. A difference in count counts as a
        /// change, and two empty lists count as unchanged; E2 A2 against E2 A1 differs in octave at
        /// index 1 and returns true.
        /// </summary>
        private bool AnyNotesChanged(IEnumerable<NoteWithEnharmonicAndOctave> oldNotes, IEnumerable<NoteWithEnharmonicAndOctave> newNotes)
        {
            if (oldNotes.Count() != newNotes.Count())
            {
                return true;
            }
            for (int i = 0; i < oldNotes.Count(); i++)
            {
                var oldNote = oldNotes.ElementAt(i);
                var newNote = newNotes.ElementAt(i);

                if (oldNote.Note != newNote.Note || oldNote.Enharmonic != newNote.Enharmonic || oldNote.Octave != newNote.Octave)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Picks row numberOfStrings-1, reverses it to highest-first and sets the matching
        /// instrument; for 4 strings this gives G2 D2 A1 E1 and Bass.
        /// </summary>
        private void SetDefaultTuning(int numberOfStrings)
        {
            StringNotes = _defaultTunings[numberOfStrings - 1].Select(NoteWithOctaveToNoteWithOctaveWithName).Reverse().ToList();
            Instrument = _defaultTuningInstruments[numberOfStrings - 1];
        }

        /// <summary>
        /// Copies the fields into a new note instead of sharing the source, so popup edits to a row
        /// do not alter the loaded tuning's notes and AnyNotesChanged can compare old against new.
        /// </summary>
        private NoteWithOctaveWithName NoteWithOctaveToNoteWithOctaveWithName(NoteWithEnharmonicAndOctave noteWithOctave)
        {
            NoteWithEnharmonicAndOctave note = new NoteWithEnharmonicAndOctave
            {
                Note = noteWithOctave.Note,
                Enharmonic = noteWithOctave.Enharmonic,
                Octave = noteWithOctave.Octave,
            };
            return new NoteWithOctaveWithName
            {
                Note = note,
                Octave = note.Octave,
                Name = NotesType.GetNameForNote(note)
            };
        }
    }
}
