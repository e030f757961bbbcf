/*
 * Shows a picker of every pure note in three enharmonic spellings and returns the one tapped to
 * the previous screen. The constructor builds the whole list once and names each entry using the
 * note naming style read from settings at that moment. Initialize keeps an optional
 * "returnBackObject" parameter, and the select command sends the chosen note and that object back
 * through GoBackAsync.
 */
using GuitarFretboard.Constants;
using GuitarFretboard.Extensions;
using GuitarFretboard.Miscellaneous;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.ViewModels.Popups
{
    internal class SelectNotePopupViewModel : BaseViewModel
    {
        /// <summary>
        /// Read in the constructor only, through NotesType, to pick the naming style for the note
        /// names.
        /// </summary>
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Opaque value from the caller, kept only so it can be handed back unchanged with the
        /// result.
        /// </summary>
        private object? _returnBackObject = null;
        private IEnumerable<NoteWithName>? _notes;

        public LockDelayAsyncCommand<NoteWithName> SelectNoteCommand { get; }

        public SelectNotePopupViewModel(INavigationService navigationService, ITelemetryService telemetryService, ISettingsService settingsService)
            : base(navigationService, telemetryService)
        {
            _settingsService = settingsService;

            SelectNoteCommand = new LockDelayAsyncCommand<NoteWithName>(ExecuteSelectNoteCommand);

            // The list is grouped by spelling: every pure note with enharmonic 1, then with 0,
            // then with -1. This gives three times as many entries as PureNotes, in that fixed
            // order.
            var notes = MusicConstants.PureNotes.Select(x => new NoteWithName{ NoteWithEnharmonic = new NoteWithEnharmonic{Note = x, Enharmonic = 1}} ).ToList();
            notes.AddRange(MusicConstants.PureNotes.Select(x => new NoteWithName { NoteWithEnharmonic = new NoteWithEnharmonic { Note = x, Enharmonic = 0 } }));
            notes.AddRange(MusicConstants.PureNotes.Select(x => new NoteWithName { NoteWithEnharmonic = new NoteWithEnharmonic { Note = x, Enharmonic = -1 } }));

            // Names are fixed here, so a change to the naming setting later does not rename
            // entries in an open popup.
            notes.ForEach(x => x.Name = NotesType.GetNameForNote(x.NoteWithEnharmonic));
                
            Notes = notes;
        }

        public override string ScreenName => "Select note popup";

        public IEnumerable<NoteWithName>? Notes
        {
            get => _notes; 
            set => SetProperty(ref _notes, value); 
        }

        public NotesType NotesType => _settingsService.NotesType;

        public override void Initialize(NavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            if (parameters.TryGetValue("returnBackObject", out object? returnBackObject))
            {
                _returnBackObject = returnBackObject;
            }
        }

        private async Task ExecuteSelectNoteCommand(NoteWithName note)
        {
            // Only the NoteWithEnharmonic part goes back under "note", not the display name.
            NavigationParameters parameters = new NavigationParameters
            {
                {"note", note.NoteWithEnharmonic }
            };

            // The key is added only when the caller supplied one, so the previous screen can treat
            // its absence as "not given".
            if (_returnBackObject != null)
            {
                parameters.Add("returnBackObject", _returnBackObject);
            }

            await _navigationService.GoBackAsync(parameters);
        }
    }
}
