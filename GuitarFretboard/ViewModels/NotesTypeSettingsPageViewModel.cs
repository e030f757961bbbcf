/*
 * Backs a settings page where the user picks a note naming system and, for each of the twelve
 * pitch classes, which spelling of that pitch is used. Entering the page, but not coming back to
 * it, reads the saved naming system and saved note spellings from the settings service and builds
 * twelve groups of selectable spellings. The commands change selections in place, raise change
 * notices for the computed all-sharps and all-flats flags, and write the new selection straight
 * back to settings. Leaving the page by back navigation adds a flag to the navigation parameters.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels
{
    class NotesTypeSettingsPageViewModel : BaseViewModel
    {
        private readonly ISettingsService _settingsService;
        private IEnumerable<NotesTypeSelectable> _noteTypes;
        private NotesType _notesType;
        /// <summary>
        /// Twelve groups, one per pitch class from C up to B, each holding the alternative
        /// spellings of that pitch; the order matters because the all-sharps, all-flats and check
        /// methods address groups by index 0 to 11.
        /// </summary>
        private List<NoteWithEnharmonicSelectableList> _notesNamesOptions;
        /// <summary>
        /// Parsed once in the constructor from the stored default string and read only by the reset
        /// command.
        /// </summary>
        private IEnumerable<NoteWithEnharmonic> _defaultNotesSelection;

        public NotesTypeSettingsPageViewModel(INavigationService navigationService, ITelemetryService telemetryService, 
            ISettingsService settingsService) : base(navigationService, telemetryService)
        {
            _settingsService = settingsService;

            _defaultNotesSelection = _settingsService.StaticNotesDefault.DeserializeNotesWithEnharmonics();

            CloseCommand = new LockDelayAsyncCommand(ExecuteCloseCommand, delayBetweenTap: 250);
            SelectNotesTypeCommand = new LockCommand<NotesTypeSelectable>(ExecuteSelectNotesTypeCommand);
            SelectNoteNameCommand = new LockCommand<NoteWithEnharmonicSelectable>(ExecuteSelectNoteNameCommand);
            SelectAllSharpsCommand = new LockCommand(ExecuteSelectAllSharpsCommand);
            SelectAllFlatsCommand = new LockCommand(ExecudeSelectAllFlatsCommand);
            ResetSelectionCommand = new LockCommand(ExecuteResetSelectionCommand);

            InitializeNoteTypes();

            // Stays true until OnNavigatedTo has built the note options; a Back navigation returns
            // before that point and does not clear it.
            IsBusy = true;
        }

        public override string ScreenName => "Notes type settings";

        public LockDelayAsyncCommand CloseCommand { get; }
        public LockCommand<NotesTypeSelectable> SelectNotesTypeCommand { get; }
        public LockCommand<NoteWithEnharmonicSelectable> SelectNoteNameCommand { get; }
        public LockCommand SelectAllSharpsCommand{ get; }
        public LockCommand SelectAllFlatsCommand { get; }
        public LockCommand ResetSelectionCommand { get; }

        public IEnumerable<NotesTypeSelectable> NotesTypes => _noteTypes;
        public NotesType NotesType
        {
            get => _notesType;
            set => SetProperty(ref _notesType, value);
        }
        public List<NoteWithEnharmonicSelectableList> NotesNamesOptions
        {
            get => _notesNamesOptions;
            set
            {
                // SetProperty returns true only when the list instance changes; the three
                // dependent properties are computed, so they are raised here to make bindings
                // re-read them.
                if (SetProperty(ref _notesNamesOptions, value))
                {
                    RaisePropertyChanged(nameof(MaxNoteNameNumberOfOptions));
                    RaisePropertyChanged(nameof(IsAllSharps));
                    RaisePropertyChanged(nameof(IsAllFlats));
                }
            }
        }
        public bool IsAllSharps => CheckIsAllSharps();
        public bool IsAllFlats => CheckIsAllFlats();
        /// <summary>
        /// Largest count of visible spellings in any group, or 0 before the options exist; with the
        /// current naming string every group has five entries, all visible, so this gives 5.
        /// </summary>
        public int MaxNoteNameNumberOfOptions => NotesNamesOptions?.Max(x => x.Count(y => y.IsVisible)) ?? 0;

        public override void OnNavigatedTo(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Coming back to this page keeps the current state instead of re-reading settings and
            // rebuilding the options.
            if (parameters.NavigationMode == NavigationMode.Back)
                return;

            NotesType = _settingsService.NotesType;

            NotesTypes.ForEach(x => x.IsSelected = x.Type == NotesType);

            // Twelve space-separated groups in chromatic order starting at C, each with five
            // pipe-separated spellings of the same pitch, where '-' marks an empty slot; for
            // example the second group, Bx|C#|-|Db|Ebbb, lists the spellings of the pitch between
            // C and D.
            var notesNaming = "A#x|B#|C|Dbb|- Bx|C#|-|Db|Ebbb B#x|Cx|D|Ebb|Fbbb C#x|D#|-|Eb|Fbb -|Dx|E|Fb|Gbbb D#x|E#|F|Gbb|- Ex|F#|-|Gb|Abbb E#x|Fx|G|Abb|- F#x|G#|-|Ab|Bbbb -|Gx|A|Bbb|Cbbb G#x|A#|-|Bb|Cbb -|Ax|B|Cb|Dbbb";

            NotesNamesOptions = notesNaming.Split(' ').Select(x =>
                new NoteWithEnharmonicSelectableList(x.Split('|').Select(y =>
                {
                    // Placeholder slots have no Note and a null Name; they are visible, but the
                    // select command ignores them.
                    if (y == "-")
                        return new NoteWithEnharmonicSelectable { IsVisible = true };

                    var note = y.ToNoteWithEnharmonic();

                    // A spelling starts selected when the saved static notes contain an entry with
                    // the same natural note and the same enharmonic offset, compared field by
                    // field rather than by reference.
                    return new NoteWithEnharmonicSelectable
                    {
                        Note = note,
                        IsVisible = true,
                        Name = NotesType.GetNameForNote(note),
                        IsSelected = _settingsService.StaticNotes.Any(n => n.Note == note.Note && n.Enharmonic == note.Enharmonic)
                    };
                }))).ToList();

            IsBusy = false;
        }

        public override void OnNavigatedFrom(NavigationParameters parameters)
        {
            base.OnNavigatedFrom(parameters);

            // Only back navigation out of this page carries the notesTypeChanged flag, and it is
            // added whether or not the naming system was actually changed.
            if (parameters.NavigationMode == NavigationMode.Back)
                parameters.Add("notesTypeChanged", true);
        }

        private async Task ExecuteCloseCommand()
        {
            await _navigationService.GoBackAsync();
        }

        private void ExecuteSelectNotesTypeCommand(NotesTypeSelectable notesType)
        {
            // Marks only the tapped naming system, comparing by reference against the instances
            // created in InitializeNoteTypes.
            NotesTypes.ForEach(x => x.IsSelected = x == notesType);

            // The choice is saved at once, before the displayed names are refreshed.
            _settingsService.NotesType = notesType.Type;
            
            NotesType = notesType.Type;

            // Only German and SolfegeFixedDo get a second label; for every other system
            // EnharmonicEquivalent is cleared to null.
            var showEnharmonic = NotesType == NotesType.German || NotesType == NotesType.SolfegeFixedDo;
            
            NotesNamesOptions.ForEach(x => x.ForEach(y => 
            {
                y.Name = y.Note == null ? null : notesType.Type.GetNameForNote(y.Note);
                // The second label is the natural note's name in the chosen system followed by the
                // suffix EnharmonicToSharpFlat gives for the offset; EnharmonicEquivalent is set
                // only here, not when OnNavigatedTo first builds the options.
                y.EnharmonicEquivalent = y.Note == null || !showEnharmonic ? null : NotesType.GetNameForNote(new NoteWithEnharmonic { Note = y.Note.Note }) + y.Note.Enharmonic.EnharmonicToSharpFlat();
            }));

            // Selections are unchanged, but the flags are raised again so bindings re-read them
            // after the names change.
            RaisePropertyChanged(nameof(IsAllFlats));
            RaisePropertyChanged(nameof(IsAllSharps));
        }

        private void ExecuteSelectNoteNameCommand(NoteWithEnharmonicSelectable selectedNoteName)
        {
            // Placeholders carry no note and cannot become a group's choice.
            if (selectedNoteName.Note == null)
                return;

            // Selection is exclusive within the group holding the tapped item: every other
            // spelling in that group is deselected, and the other groups are left as they are.
            NotesNamesOptions.First(x => x.Any(n => n == selectedNoteName)).ForEach(x => x.IsSelected = x == selectedNoteName);

            // IsSelected changes in place, so the NotesNamesOptions setter does not run and the
            // computed flags must be raised here.
            RaisePropertyChanged(nameof(IsAllFlats));
            RaisePropertyChanged(nameof(IsAllSharps));

            SaveStaticNoteSelection();
        }

        private void ExecuteResetSelectionCommand()
        {
            // Each spelling is selected when the defaults contain the same note and offset, and
            // placeholders are always deselected.
            NotesNamesOptions.ForEach(x => x.ForEach(n => n.IsSelected = n.Note != null && _defaultNotesSelection.Any(d => d.Note == n.Note.Note && d.Enharmonic == n.Note.Enharmonic)));

            RaisePropertyChanged(nameof(IsAllFlats));
            RaisePropertyChanged(nameof(IsAllSharps));

            SaveStaticNoteSelection();
        }

        private void ExecudeSelectAllFlatsCommand()
        {
            // Group index is the pitch class counted from C; a black-key group selects the natural
            // above with offset -1, so group 1 takes D with -1 (Db) and group 6 takes G with -1
            // (Gb), while natural groups keep offset 0.
            NotesNamesOptions[0].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.C && x.Note.Enharmonic == 0);
            NotesNamesOptions[1].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.D && x.Note.Enharmonic == -1);
            NotesNamesOptions[2].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.D && x.Note.Enharmonic == 0);
            NotesNamesOptions[3].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.E && x.Note.Enharmonic == -1);
            NotesNamesOptions[4].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.E && x.Note.Enharmonic == 0);
            NotesNamesOptions[5].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.F && x.Note.Enharmonic == 0);
            NotesNamesOptions[6].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.G && x.Note.Enharmonic == -1);
            NotesNamesOptions[7].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.G && x.Note.Enharmonic == 0);
            NotesNamesOptions[8].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.A && x.Note.Enharmonic == -1);
            NotesNamesOptions[9].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.A && x.Note.Enharmonic == 0);
            NotesNamesOptions[10].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.B && x.Note.Enharmonic == -1);
            NotesNamesOptions[11].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.B && x.Note.Enharmonic == 0);

            RaisePropertyChanged(nameof(IsAllFlats));
            RaisePropertyChanged(nameof(IsAllSharps));

            SaveStaticNoteSelection();
        }

        private void ExecuteSelectAllSharpsCommand()
        {
            // Same pattern as the flats command, but black-key groups select the natural below
            // with offset 1, so group 1 takes C with 1 (C#) and group 10 takes A with 1 (A#).
            NotesNamesOptions[0].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.C && x.Note.Enharmonic == 0);
            NotesNamesOptions[1].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.C && x.Note.Enharmonic == 1);
            NotesNamesOptions[2].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.D && x.Note.Enharmonic == 0);
            NotesNamesOptions[3].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.D && x.Note.Enharmonic == 1);
            NotesNamesOptions[4].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.E && x.Note.Enharmonic == 0);
            NotesNamesOptions[5].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.F && x.Note.Enharmonic == 0);
            NotesNamesOptions[6].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.F && x.Note.Enharmonic == 1);
            NotesNamesOptions[7].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.G && x.Note.Enharmonic == 0);
            NotesNamesOptions[8].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.G && x.Note.Enharmonic == 1);
            NotesNamesOptions[9].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.A && x.Note.Enharmonic == 0);
            NotesNamesOptions[10].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.A && x.Note.Enharmonic == 1);
            NotesNamesOptions[11].ForEach(x => x.IsSelected = x.Note != null && x.Note.Note == PureNote.B && x.Note.Enharmonic == 0);

            RaisePropertyChanged(nameof(IsAllFlats));
            RaisePropertyChanged(nameof(IsAllSharps));

            SaveStaticNoteSelection();
        }

        private bool CheckIsAllSharps()
        {
            // Before OnNavigatedTo has built the options the flag is false.
            if (NotesNamesOptions == null)
                return false;

            // True only when each of the twelve groups has exactly the spelling that
            // ExecuteSelectAllSharpsCommand would choose selected; the && chain stops at the first
            // group that fails.
            return
                NotesNamesOptions[0].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.C && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[1].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.C && x.Note.Enharmonic == 1) != null &&
                NotesNamesOptions[2].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.D && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[3].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.D && x.Note.Enharmonic == 1) != null &&
                NotesNamesOptions[4].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.E && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[5].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.F && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[6].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.F && x.Note.Enharmonic == 1) != null &&
                NotesNamesOptions[7].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.G && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[8].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.G && x.Note.Enharmonic == 1) != null &&
                NotesNamesOptions[9].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.A && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[10].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.A && x.Note.Enharmonic == 1) != null &&
                NotesNamesOptions[11].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.B && x.Note.Enharmonic == 0) != null;
        }

        private bool CheckIsAllFlats()
        {
            if (NotesNamesOptions == null)
                return false;

            // Same test using the flat spellings that ExecudeSelectAllFlatsCommand chooses; the
            // natural groups 0, 2, 4, 5, 7, 9 and 11 need the same notes as in the sharps check.
            return
                NotesNamesOptions[0].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.C && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[1].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.D && x.Note.Enharmonic == -1) != null &&
                NotesNamesOptions[2].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.D && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[3].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.E && x.Note.Enharmonic == -1) != null &&
                NotesNamesOptions[4].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.E && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[5].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.F && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[6].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.G && x.Note.Enharmonic == -1) != null &&
                NotesNamesOptions[7].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.G && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[8].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.A && x.Note.Enharmonic == -1) != null &&
                NotesNamesOptions[9].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.A && x.Note.Enharmonic == 0) != null &&
                NotesNamesOptions[10].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.B && x.Note.Enharmonic == -1) != null &&
                NotesNamesOptions[11].Find(x => x.Note != null && x.IsSelected && x.Note.Note == PureNote.B && x.Note.Enharmonic == 0) != null;
        }

        private void SaveStaticNoteSelection()
        {
            // Stores one note per group in group order, taking the first selected item of each;
            // every group must have a selected item, since First throws InvalidOperationException
            // otherwise.
            _settingsService.StaticNotes = NotesNamesOptions.Select(x => x.First(y => y.IsSelected).Note).ToList();
        }

        private void InitializeNoteTypes()
        {
            // This order is the order the naming systems are listed in; OnNavigatedTo and the
            // select command set IsSelected on these same instances.
            _noteTypes = new[]
            {
                new NotesTypeSelectable { Type = NotesType.English },
                new NotesTypeSelectable { Type = NotesType.German },
                new NotesTypeSelectable { Type = NotesType.SolfegeFixedDo },
                new NotesTypeSelectable { Type = NotesType.SolfegeFixedDoRomance },
                new NotesTypeSelectable { Type = NotesType.SolfegeFixedDoCyrillic },
            };
        }
    }
}
