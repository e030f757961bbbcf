/*
 * Provides shared setup for fretboard trainers that quiz single notes. Navigation supplies the
 * notes to train and builds a notes map, and a helper finds the lowest octave at which a note
 * appears within a window of strings and frets.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Services;
using GuitarFretboard.Services.Navigation;
using GuitarFretboard.Services.Timer;
using Microsoft.Maui.Controls;

namespace GuitarFretboard.ViewModels.FretboardTrainer;

internal abstract class FretboardTrainerNoteBaseViewModel : FretboardTrainerBaseViewModel
{
    protected FretboardTrainerNoteBaseViewModel(INavigationService navigationService,
        ITelemetryService telemetryService, ISettingsService settingsService, ITimerService timerService,
        ITuningService tuningService, IFretboardService fretboardService, IScalePaletteService scalePaletteService,
        IFretboardPaletteService fretboardPaletteService, INotePlayerService notePlayerService,
        IDialogsService dialogsService)
        : base(navigationService, telemetryService, settingsService, timerService, tuningService, fretboardService,
            scalePaletteService, fretboardPaletteService, notePlayerService, dialogsService)
    {
    }

    public override bool IsNoteTrainer => true;

    protected IEnumerable<NoteWithEnharmonic> NotesToTrain { get; private set; }

    protected List<string> NotesMap { get; private set; }

    public override void OnNavigatedTo(NavigationParameters parameters)
    {
        // On back navigation, NotesToTrain and NotesMap both keep their earlier values.
        if (parameters.NavigationMode != NavigationMode.Back)
        {
            if (parameters.TryGetValue("notes", out IEnumerable<NoteWithEnharmonic> notes))
            {
                NotesToTrain = notes;
            }

            NotesMap = CreateNotesMap(NotesToTrain);
        }

        base.OnNavigatedTo(parameters);
    }

    /// <summary>
    /// Scans the inclusive string and fret ranges and returns the smallest octave found, or
    /// int.MaxValue if the note never appears. For example, a match at octave 3 on one string and
    /// at octave 2 on another returns 2.
    /// </summary>
    protected int GetLowestOctaveOfNoteInFretsRange(NoteOffset note, int startFret, int endFret, int startString,
        int endString)
    {
        int lowestOctave = int.MaxValue;

        for (int s = startString; s <= endString; s++)
        {
            for (int f = startFret; f <= endFret; f++)
            {
                if (FretboardNotes[s][f].Note == note)
                {
                    lowestOctave = Math.Min(lowestOctave, FretboardNotes[s][f].Octave);
                    // Pitch rises along a string, so the first match on a string is its lowest
                    // there and later frets can be skipped.
                    break;
                }
            }
        }

        return lowestOctave;
    }
}
