/*
 * Loads and unloads beep sounds and plays down or up beeps using the selected sound.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IMetronomeBeepService
{
    void Load();
    void Unload();

    MetronomeBeepSoundType BeepSound { get; set; }
    
    void PlayDownBeep();
    void PlayUpBeep();
}
