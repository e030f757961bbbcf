/*
 * Plays a list of notes, one per tick of a timer, and a list of chords, one per tick of a second
 * timer, handing each chord to the note sequencer. Both sequences play their first item
 * immediately, keep an index starting at 1 and let the timer handler play the rest. The tick after
 * the last item stops the timer, calls the finish callback and clears the callbacks. A new
 * sequence replaces any running one, and a chord that starts while the previous chord's notes are
 * still ticking cuts those notes off.
 */
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal class NoteTrackPlayerService : INoteTrackPlayerService
{
    private readonly INotePlayerService _notePlayerService;

    private HighResolutionTimer _playSequentiallyTimer = new HighResolutionTimer();
    private int _playSequentiallyIndex;
    private List<NoteOffsetWithOctave>? _playSequentiallyNotes;
    private Action? _onFinished;
    private Action<NoteOffsetWithOctave>? _onNotePlay;

    private HighResolutionTimer _playChordsSequentiallyTimer = new HighResolutionTimer();
    private int _playChordsSequentiallyIndex;
    private List<List<NoteOffsetWithOctave>>? _playSequentiallyChords;
    private Action? _onChordsPlayingFinished;
    private Action<List<NoteOffsetWithOctave>>? _onChordPlay;
    private int _chordNotesTimeInterval;

    public NoteTrackPlayerService(INotePlayerService notePlayerService)
    {
        _notePlayerService = notePlayerService;

        _playSequentiallyTimer.Elapsed += SequentialTimer_Elapsed;
        _playChordsSequentiallyTimer.Elapsed += SequentialChordsTimer_Elapsed;
    }

    /// <summary>
    /// Reflects only the note timer, which chord playback also drives.
    /// </summary>
    public bool IsPlaying => _playSequentiallyTimer.IsRunning;
    public bool IsChordsPlaying => _playChordsSequentiallyTimer.IsRunning;

    public void PlaySequentually(
        List<NoteOffsetWithOctave> notes, 
        int timeInterval,
        Action? onFinished = null, 
        Action<NoteOffsetWithOctave>? onNotePlay = null)
    {
        if(_playSequentiallyTimer.IsRunning)
        {
            _playSequentiallyTimer.Stop();
        }

        _onFinished = onFinished;
        _onNotePlay = onNotePlay;

        // The index starts at 1 because the first note is played here, before the timer starts.
        _playSequentiallyIndex = 1;
        _playSequentiallyNotes = notes;

        // First throws InvalidOperationException on an empty list; a null entry makes no sound but
        // is still passed to onNotePlay.
        var firstNote = notes.First();
        if(firstNote != null)
        {
            _notePlayerService.PlayNote(firstNote.Note, firstNote.Octave);
        }

        _onNotePlay?.Invoke(firstNote);

        // With one note there is nothing left to tick, so onFinished runs synchronously and the
        // timer stays stopped.
        if (notes.Count <= 1)
        {
            _onFinished?.Invoke();
            return;
        }
        _playSequentiallyTimer.Interval = timeInterval;
        _playSequentiallyTimer.Start();
    }

    public void StopSequentualPlay()
    {
        // The state is cleared only while the timer runs; after a natural finish the elapsed
        // handler has already cleared it.
        if (_playSequentiallyTimer.IsRunning)
        {
            _playSequentiallyTimer.Stop();
            _playSequentiallyNotes = null;
            _onFinished = null;
            _onNotePlay = null;
        }
    }

    public void PlayChordsSequentually(List<List<NoteOffsetWithOctave>> chords, int chordsTimeInterval, int notesTimeInterval, Action? onFinished = null, Action<List<NoteOffsetWithOctave>>? onChordPlay = null)
    {
        // Chord playback takes over the note timer, so any plain note sequence is stopped first.
        StopSequentualPlay();

        if (_playChordsSequentiallyTimer.IsRunning)
        {
            _playChordsSequentiallyTimer.Stop();
        }

        _onChordsPlayingFinished = onFinished;
        _onChordPlay = onChordPlay;

        _playChordsSequentiallyIndex = 1;
        _playSequentiallyChords = chords;
        _chordNotesTimeInterval = notesTimeInterval;

        var chord = chords.First();
        if(chord != null)
        {
            // No callbacks are passed, so onFinished and onNotePlay from an earlier note sequence
            // are dropped.
            PlaySequentually(chord, _chordNotesTimeInterval);
        }

        _onChordPlay?.Invoke(chord);

        // With one chord, the finish is reported as soon as it starts, while its notes may still
        // be ticking on the note timer.
        if (chords.Count() <= 1)
        {
            _onChordsPlayingFinished?.Invoke();
            return;
        }
        _playChordsSequentiallyTimer.Interval = chordsTimeInterval;
        _playChordsSequentiallyTimer.Start();
     }

    public void StopChordsSequentualPlay()
    {
        StopSequentualPlay();
        
        if (_playChordsSequentiallyTimer.IsRunning)
        {
            _playChordsSequentiallyTimer.Stop();
            _playSequentiallyChords = null;
            _onChordsPlayingFinished = null;
            _onChordPlay = null;
        }
    }

    private void SequentialTimer_Elapsed(object? sender, HighResolutionTimerElapsedEventArgs e)
    {
        if(_playSequentiallyNotes == null)
        {
            return;
        }
        // This check runs a tick after the last note plays, so onFinished fires one interval
        // later. For example, 3 notes at 500 play at 0, 500 and 1000, and the finish comes at
        // 1500.
        if (_playSequentiallyIndex >= _playSequentiallyNotes.Count)
        {
            _playSequentiallyTimer.Stop();
            _playSequentiallyNotes = null;
            _onFinished?.Invoke();
            _onFinished = null;
            _onNotePlay = null;
            return;
        }

        var nextNote = _playSequentiallyNotes[_playSequentiallyIndex];
        _playSequentiallyIndex++;

        // Here the callback runs before the sound, whereas the first note is played before its
        // callback.
        _onNotePlay?.Invoke(nextNote);

        if (nextNote != null)
        {
            _notePlayerService.PlayNote(nextNote.Note, nextNote.Octave);
        }
    }

    private void SequentialChordsTimer_Elapsed(object? sender, HighResolutionTimerElapsedEventArgs e)
    {
        if (_playSequentiallyChords == null)
        {
            return;
        }
        // Finishes a tick after the last chord in the same way, and leaves the note timer running
        // so the last chord's notes keep playing.
        if (_playChordsSequentiallyIndex >= _playSequentiallyChords.Count)
        {
            _playChordsSequentiallyTimer.Stop();
            _playSequentiallyChords = null;
            _onChordsPlayingFinished?.Invoke();
            _onChordsPlayingFinished = null;
            _onChordPlay = null;
            return;
        }

        var nextChord = _playSequentiallyChords[_playChordsSequentiallyIndex];
        _playChordsSequentiallyIndex++;

        _onChordPlay?.Invoke(nextChord);

        if (nextChord != null)
        {
            // Restarting the note sequencer stops the previous chord's notes when
            // chordsTimeInterval is shorter than the time those notes need.
            PlaySequentually(nextChord, _chordNotesTimeInterval);
        }
    }
}
