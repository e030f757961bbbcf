/*
 * Drives a metronome click from a HighResolutionTimer that ticks bpm times the subdivision's
 * pulses per beat. On each tick, TimerElapsed picks an accent and advances the beat and
 * subdivision counters. The accent comes from the bar's per-beat accents when the subdivision
 * index is 0, and from the subdivision pattern otherwise. The beep service then sounds a Down or
 * Up beep, and Silence stays mute. Changing the beat count or subdivision resets both counters so
 * the bar restarts on its first beat, with _skipPulse raised meanwhile. Start plays the first
 * pulse itself before starting the timer.
 */
using GuitarFretboard.Helpers;
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal class MetronomeService : IMetronomeService
{
    private readonly IMetronomeBeepService _metronomeBeepService;
    private HighResolutionTimer _timer;
    /// <summary>
    /// TimerElapsed checks this first; while it is true, ticks return without playing or advancing
    /// the counters.
    /// </summary>
    private bool _skipPulse = false;
    /// <summary>
    /// Guards the beat and subdivision counters and the current subdivision between the timer
    /// callback and SetSubdivision.
    /// </summary>
    private readonly object _indexLock = new object();
    private bool _soundsLoaded;
    private int _bpm = 40;
    private int _numberOfBeats = 1;
    private int _beatIndex = 0;
    private int _subdivisionIndex = 0;
    private BeatSubdivisionTypeInfo _currentBeatSubdivision;

    /// <summary>
    /// One accent per beat of the bar, indexed by _beatIndex; the twelve entries match the 1 to 12
    /// range SetNumberOfBeats allows, so _beatIndex stays inside the array.
    /// </summary>
    public MetronomeBeatAccentType[] BeatsAccents { get; private set; } = new[] 
    { 
        MetronomeBeatAccentType.Down, // Down Beat
        MetronomeBeatAccentType.Up,   // Sub Beat 1
        MetronomeBeatAccentType.Up,   // Sub Beat 2
        MetronomeBeatAccentType.Up,   // Sub Beat 3
        MetronomeBeatAccentType.Up,   // Sub Beat 4
        MetronomeBeatAccentType.Up,   // Sub Beat 5
        MetronomeBeatAccentType.Up,   // Sub Beat 6
        MetronomeBeatAccentType.Up,   // Sub Beat 7
        MetronomeBeatAccentType.Up,   // Sub Beat 8
        MetronomeBeatAccentType.Up,   // Sub Beat 9
        MetronomeBeatAccentType.Up,   // Sub Beat 10
        MetronomeBeatAccentType.Up    // Sub Beat 11
    };

    /// <summary>
    /// Pattern for one beat: the length of Subdivisions is how many ticks make a beat, and
    /// ResolutionMultiplier is how many ticks the timer fires per beat. Entry 0 is never played,
    /// because the first pulse of each beat takes its accent from BeatsAccents.
    /// </summary>
    private class BeatSubdivisionTypeInfo
    {
        public MetronomeBeatSubdivisionType Type { get; set; }
        public MetronomeBeatAccentType[] Subdivisions { get; set; }
        public int ResolutionMultiplier { get; set; }
    }

    /// <summary>
    /// Single holds one default-valued entry, so every tick starts a new beat. Swing fires three
    /// ticks per beat but sounds only the beat and its third pulse.
    /// </summary>
    private readonly IEnumerable<BeatSubdivisionTypeInfo> _beatsSubdivisions = new[] 
    {
        new BeatSubdivisionTypeInfo
        {
            Type = MetronomeBeatSubdivisionType.Single,
            Subdivisions = new MetronomeBeatAccentType[1],
            ResolutionMultiplier = 1
        },
        new BeatSubdivisionTypeInfo
        {
            Type = MetronomeBeatSubdivisionType.Double,
            Subdivisions = new[] { MetronomeBeatAccentType.Silence, MetronomeBeatAccentType.Up },
            ResolutionMultiplier = 2
        },
        new BeatSubdivisionTypeInfo
        {
            Type = MetronomeBeatSubdivisionType.Triple,
            Subdivisions = new[] { MetronomeBeatAccentType.Silence, MetronomeBeatAccentType.Up, MetronomeBeatAccentType.Up },
            ResolutionMultiplier = 3
        },
        new BeatSubdivisionTypeInfo
        {
            Type = MetronomeBeatSubdivisionType.Quadruple,
            Subdivisions = new[] { MetronomeBeatAccentType.Silence, MetronomeBeatAccentType.Up, MetronomeBeatAccentType.Up, MetronomeBeatAccentType.Up },
            ResolutionMultiplier = 4
        },
        new BeatSubdivisionTypeInfo
        {
            Type = MetronomeBeatSubdivisionType.Swing,
            Subdivisions = new[] { MetronomeBeatAccentType.Silence, MetronomeBeatAccentType.Silence, MetronomeBeatAccentType.Up },
            ResolutionMultiplier = 3
        }
    };

    public MetronomeService(IMetronomeBeepService metronomeBeepService)
    {
        _metronomeBeepService = metronomeBeepService;
        // Single is the first table entry, so the metronome starts unsubdivided; it must be
        // assigned before SetTimerInterval reads its multiplier.
        _currentBeatSubdivision = _beatsSubdivisions.First();
        _timer = new HighResolutionTimer();
        SetTimerInterval(_bpm, _currentBeatSubdivision);
        _timer.Elapsed += TimerElapsed;
    }

    public bool IsPlaying => _timer.IsRunning;
    public MetronomeBeatSubdivisionType BeatSubdivision
    {
        get => _currentBeatSubdivision.Type;
        set => SetSubdivision(value);
    }

    public MetronomeBeepSoundType BeepSound
    {
        get => _metronomeBeepService.BeepSound;
        set => _metronomeBeepService.BeepSound = value;
    }

    public int Bpm
    {
        get => _bpm;
        set => SetBpm(value);
    }

    public int NumberOfBeats
    {
        get => _numberOfBeats;
        set => SetNumberOfBeats(value);
    }

    public void SetBpm(int bpm)
    {
        // Retimes the timer without resetting the counters, so the bar position carries on at the
        // new tempo.
        _bpm = bpm;
        SetTimerInterval(_bpm, _currentBeatSubdivision);
    }

    public void SetNumberOfBeats(int numberOfBeats)
    {
        // The range matches the twelve BeatsAccents entries.
        if (numberOfBeats < 1 || numberOfBeats > 12)
        {
            throw new ArgumentException("Number of beats has to be in range 1 to 12");
        }

        // The same count returns early, so the bar is not restarted.
        if (_numberOfBeats == numberOfBeats)
        {
            return;
        }

        _skipPulse = true;

        _numberOfBeats = numberOfBeats;
        _beatIndex = 0;
        _subdivisionIndex = 0;

        _skipPulse = false;
    }

    public void SetSubdivision(MetronomeBeatSubdivisionType type)
    {
        if (_currentBeatSubdivision.Type == type)
        {
            return;
        }

        _skipPulse = true;

        lock (_indexLock)
        {
            // First throws InvalidOperationException when the table has no entry for type. The
            // counters are reset because the old subdivision index can exceed the new pattern:
            // index 3 in Quadruple would read past the two entries of Double.
            _currentBeatSubdivision = _beatsSubdivisions.First(x => x.Type == type);
            SetTimerInterval(_bpm, _currentBeatSubdivision);
            _beatIndex = 0;
            _subdivisionIndex = 0;
        }

        _skipPulse = false;
    }

    public void LoadSounds()
    {
        // Repeat calls do not reload the sounds; UnloadSounds clears the flag so a later call
        // loads them again.
        if (_soundsLoaded)
        {
            return;
        }

        _metronomeBeepService.Load();
        _soundsLoaded = true;
    }

    public void UnloadSounds()
    {
        _metronomeBeepService.Unload();
        _soundsLoaded = false;
    }

    public void Start()
    {
        // Plays BeatsAccents[0] right away and moves the counters past it, so the timer's first
        // tick sounds the following pulse instead of repeating the first.
        _beatIndex = 0;
        _subdivisionIndex = 0;

        PlayAccentType(BeatsAccents[_beatIndex]);
        IncrementBeatAndSubdivisionIndices();

        _timer.Start();
    }

    public void Stop()
    {
        // The counters are left as they are here; Start resets them.
        if (_timer.IsRunning)
        {
            _timer.Stop();
        }
    }

    private void TimerElapsed(object? sender, HighResolutionTimerElapsedEventArgs e)
    {
        if (_skipPulse) return;

        MetronomeBeatAccentType accentType;
        lock (_indexLock)
        {
            // Example, Triple with 2 beats: (beat, sub) runs (0,0), (0,1), (0,2), (1,0), and so
            // on. Pulses at sub 0 take BeatsAccents[beat], which is Down for beat 0 and Up after
            // it, and the rest take Subdivisions entries.
            accentType = _subdivisionIndex == 0 
                ? BeatsAccents[_beatIndex] 
                : _currentBeatSubdivision.Subdivisions[_subdivisionIndex];

            IncrementBeatAndSubdivisionIndices();
        }

        // Playback happens after the lock is released, so a slow beep call does not hold up
        // SetSubdivision waiting on it.
        PlayAccentType(accentType);
    }
    private void PlayAccentType(MetronomeBeatAccentType type)
    {
        if (type == MetronomeBeatAccentType.Down)
        {
            _metronomeBeepService.PlayDownBeep();
        }
        else if (type == MetronomeBeatAccentType.Up)
        {
            _metronomeBeepService.PlayUpBeep();
        }
    }

    private void IncrementBeatAndSubdivisionIndices()
    {
        _subdivisionIndex++;
        
        // Example, 3 beats with Quadruple: the subdivision runs 0 to 3, then the beat goes 0, 1, 2
        // and wraps to 0, so a bar is 12 ticks.
        if (_subdivisionIndex >= _currentBeatSubdivision.Subdivisions.Length)
        {
            _subdivisionIndex = 0;
            _beatIndex++;

            if(_beatIndex >= _numberOfBeats)
            {
                _beatIndex = 0;
            }
        }
    }

    private void SetTimerInterval(int bpm, BeatSubdivisionTypeInfo subdivision)
    {
        // Integer division: 40 bpm Single gives 60000 / 40 = 1500, and 120 bpm Triple gives 60000
        // / 360 = 166 with the fraction dropped. This reads the _bpm field, so callers set it
        // before calling.
        _timer.Interval = 60000 / (_bpm * subdivision.ResolutionMultiplier);
    }
}
