/*
 * Plays metronome click sounds from a selectable sound set, each set having a down-beat and an
 * up-beat sample held in the app-wide SoundPool. Load queues the samples of every set, not just
 * the current one, so changing BeepSound needs no reload. The pool's LoadComplete event finalizes
 * each queued handler and drops it from the pending list. The play calls do nothing until the
 * current set's sample reports IsLoaded.
 */
using Android.Media;
using GuitarFretboard.Models;
using GuitarFretboard.Platforms.Android.Extensions;
using GuitarFretboard.Platforms.Android.Helpers;
using GuitarFretboard.Services;

namespace GuitarFretboard.Platforms.Android.Services;

class MetronomeBeepService : IMetronomeBeepService
{
    private ITelemetryService _telemetryService;
    private SoundPool _soundPool;

    /// <summary>
    /// The set used by the play methods; it starts as the first entry of the options table.
    /// </summary>
    private BeepSoundResources _currentBeepSounds;

    /// <summary>
    /// Handlers whose load has started but hasn't yet been confirmed by LoadComplete.
    /// </summary>
    private readonly List<SoundHandler> _soundsToLoad = new();

    /// <summary>
    /// One entry per offered MetronomeBeepSoundType; the BeepSound setter looks values up here.
    /// </summary>
    private readonly IEnumerable<BeepSoundResources> _beepSoundResourcesOptions = new[]
    {
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.LogicProMarimba,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("ProTools_Marimba_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("ProTools_Marimba_Up") }
        },
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.Ableton,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("Ableton_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("Ableton_Up") }
        },
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.Cubase,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("Cubase_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("Cubase_Up") }
        },
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.FLStudio,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("FLStudio_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("FLStudio_Up") }
        },
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.DrumStick,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("DrumStick_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("DrumStick_Up") }
        },
        new BeepSoundResources
        {
            BeepSound = MetronomeBeepSoundType.Pop,
            DownSound = new SoundHandler { SoundResource = GetBeepResourcePath("Pop_Down") },
            UpSound = new SoundHandler { SoundResource = GetBeepResourcePath("Pop_Up") }
        }
    };

    private class BeepSoundResources
    {
        public MetronomeBeepSoundType BeepSound { get; set; }
        public SoundHandler DownSound { get; set; }
        public SoundHandler UpSound { get; set; }
    }

    public MetronomeBeepService(ITelemetryService telemetryService)
    {
        _telemetryService = telemetryService;
        _currentBeepSounds = _beepSoundResourcesOptions.First();

        _soundPool = AudioService.Instance.SoundPool;
        // The pool is shared, so this handler also sees completions for samples it didn't queue;
        // those aren't in _soundsToLoad and are ignored.
        _soundPool.LoadComplete += SoundPool_LoadComplete;
    }

    public MetronomeBeepSoundType BeepSound
    {
        get => _currentBeepSounds.BeepSound;
        // First throws InvalidOperationException if no entry has the given type, and the current
        // set is then left unchanged.
        set => _currentBeepSounds = _beepSoundResourcesOptions.First(x => x.BeepSound == value);
    }

    public void Load()
    {
        Unload();

        foreach (var option in _beepSoundResourcesOptions)
        {
            // Handlers are queued before their load starts so the completion event can find them;
            // a load that throws is taken back off the queue and reported to telemetry, and that
            // sample stays unplayable.
            _soundsToLoad.Add(option.UpSound);
            _soundsToLoad.Add(option.DownSound);

            try
            {
                _soundPool.Load(option.UpSound);
            }
            catch (Exception e)
            {
                _soundsToLoad.Remove(option.UpSound);
                _telemetryService.TrackError(new Exception($"Sound load failed for {option.UpSound.SoundResource}", e));
            }

            try
            {
                _soundPool.Load(option.DownSound);
            }
            catch (Exception e)
            {
                _soundsToLoad.Remove(option.DownSound);
                _telemetryService.TrackError(new Exception($"Sound load failed for {option.DownSound.SoundResource}", e));
            }
        }
    }

    public void Unload()
    {
        foreach (var option in _beepSoundResourcesOptions)
        {
            _soundPool!.UnLoad(option.UpSound);
            _soundPool!.UnLoad(option.DownSound);
        }
    }

    void SoundPool_LoadComplete(object? sender, SoundPool.LoadCompleteEventArgs e)
    {
        if (_soundsToLoad.Count == 0)
        {
            return;
        }

        // Matches the pending handler by the pool's sample id, lets it record the completion and
        // stops tracking it.
        var sound = _soundsToLoad.Find(x => x.SoundId == e.SampleId);
        if (sound is not null)
        {
            sound.FinalizeLoad(e);
            _soundsToLoad.Remove(sound);
        }
    }

    /// <summary>
    /// For example 'Pop_Up' becomes 'MetronomeSounds/Pop_Up.wav'.
    /// </summary>
    static string GetBeepResourcePath(string name) => $"MetronomeSounds/{name}.wav";

    public void PlayDownBeep()
    {
        if (!_currentBeepSounds.DownSound.IsLoaded)
        {
            return;
        }

        // Plays at full left and right volume, priority 0, with no looping and at normal rate.
        _soundPool.Play(_currentBeepSounds.DownSound.SoundId, 1, 1, 0, 0, 1);
    }

    public void PlayUpBeep()
    {
        if (!_currentBeepSounds.UpSound.IsLoaded)
        {
            return;
        }

        _soundPool.Play(_currentBeepSounds.UpSound.SoundId, 1, 1, 0, 0, 1);
    }
}
