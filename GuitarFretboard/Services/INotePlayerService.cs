/*
 * Loads sounds for an instrument and plays a note at a given octave.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

public interface INotePlayerService
{
    void Load(Instrument instrument);
    void Unload();
    
    void PlayNote(NoteOffset note, int octave);
}
