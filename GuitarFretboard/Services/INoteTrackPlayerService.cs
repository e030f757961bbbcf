/*
 * Plays notes, or chords, one after another at a set time interval, with optional callbacks for
 * each item played and for the end. It exposes whether playback is running. Each mode has its own
 * stop method.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface INoteTrackPlayerService
{
    bool IsPlaying { get; }

    void PlaySequentually(List<NoteOffsetWithOctave> notes, int timeInterval, Action onFinished = null, Action<NoteOffsetWithOctave> onNotePlay = null);
    void StopSequentualPlay();

    /// <summary>
    /// Chords take two intervals: one between chords and one between the notes inside a chord.
    /// </summary>
    void PlayChordsSequentually(List<List<NoteOffsetWithOctave>> chords, int chordsTimeInterval, int notesTimeInterval, Action onFinished = null, Action<List<NoteOffsetWithOctave>> onChordPlay = null);
    void StopChordsSequentualPlay();
}
