/*
 * Controls a metronome: tempo in bpm, beats per bar, subdivision and a per-beat accent array, plus
 * start, stop and sound loading. BeatsAccents has no setter, so callers change accents through the
 * array it returns.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IMetronomeService
{
    bool IsPlaying { get; }

    MetronomeBeepSoundType BeepSound { get; set; }

    int Bpm { get; set; }
    int NumberOfBeats { get; set; }
    MetronomeBeatSubdivisionType BeatSubdivision { get; set; }
    MetronomeBeatAccentType[] BeatsAccents { get; }

    void Start();
    void Stop();

    void LoadSounds();
    void UnloadSounds();
}
