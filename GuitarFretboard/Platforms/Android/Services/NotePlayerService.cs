/*
 * Plays single instrument notes from prerecorded samples through the app-wide SoundPool. Each
 * instrument gets NoteInfo entries built from an ordered list of sample names, and each entry is
 * tagged with a note and octave by stepping one semitone per entry. Load switches the pool to one
 * instrument's samples, and the LoadComplete event finalizes each one. PlayNote finds the entry
 * for a note and octave of the selected instrument and plays it once it is loaded, while Unload
 * releases the samples and clears the selection.
 */
using Android.Media;
using GuitarFretboard.Models;
using GuitarFretboard.Platforms.Android.Extensions;
using GuitarFretboard.Platforms.Android.Helpers;
using GuitarFretboard.Services;

namespace GuitarFretboard.Platforms.Android.Services;

public class NotePlayerService : INotePlayerService
{
    /// <summary>
    /// A loadable sample tagged with the note and octave it stands for.
    /// </summary>
    private class NoteInfo : SoundHandler
    {
        public NoteOffset Note { get; set; }
        public int Octave { get; set; }
    }

    private class InstrumentInfo
    {
        public Instrument Type { get; set; }
        public IEnumerable<NoteInfo> Notes { get; set; }
    }

    private readonly ITelemetryService _telemetryService;

    /// <summary>
    /// Sample names in ascending order; CreateInstrumentNotes tags them by position, not by name.
    /// </summary>
    private List<string> _guitarNoteResources;
    private List<string> _bassNoteResources;
    private SoundPool _soundPool;
    /// <summary>
    /// Entries whose load has started but hasn't yet been confirmed by LoadComplete.
    /// </summary>
    private List<SoundHandler> _soundsToLoad = new();

    /// <summary>
    /// The instrument whose samples are loaded, or null when none is; Load compares against it to
    /// skip reloading.
    /// </summary>
    Instrument? _selectedInstrument;
    IEnumerable<InstrumentInfo> _instruments;

    public NotePlayerService(ITelemetryService telemetryService)
    {
        _telemetryService = telemetryService;

        // The name lists must be filled before InitializeInstruments, since building the note
        // entries reads them.
        InitializeGuitarNoteResourcesList();
        InitializeBassNoteResourcesList();
        _soundPool = AudioService.Instance.SoundPool;
        _soundPool.LoadComplete += SoundPool_LoadComplete;
        InitializeInstruments();
    }

    public void Load(Instrument instrument)
    {
        // Asking again for the instrument already loaded does nothing.
        if (instrument == _selectedInstrument)
        {
            return;
        }

        // Unload releases the samples of every instrument before the new one's samples are loaded.
        Unload();
        _selectedInstrument = instrument;

        // First throws if the instrument has no entry, and only guitar and bass are built.
        var instrumentInfo = _instruments.First(x => x.Type == instrument);
        var noteInfo = instrumentInfo.Notes;
        LoadResources(noteInfo);
    }

    public void PlayNote(NoteOffset note, int octave)
    {
        // Only a loaded entry of the selected instrument matches, so the call plays nothing when
        // no instrument is selected, the note is out of range or its sample is still loading.
        var noteInfo = FindNote(x => x.Note == note && x.Octave == octave && x.IsLoaded, x => x.Type == _selectedInstrument);

        if (noteInfo is null)
        {
            return;
        }

        // Plays at full volume on both sides, priority 0, with no loop and at normal rate.
        _soundPool.Play(noteInfo.SoundId, 1, 1, 0, 0, 1);
    }

    public void Unload()
    {
        foreach (var instrumentInfo in _instruments)
        {
            foreach (var noteInfo in instrumentInfo.Notes)
            {
                // Unloads every note of every instrument, not only those of the selected one.
                _soundPool!.UnLoad(noteInfo);
            }
        }
        _selectedInstrument = null;
    }

    void InitializeInstruments()
    {
        var guitarInfo = new InstrumentInfo
        {
            Type = Instrument.Guitar,
            Notes = CreateInstrumentNotes(Instrument.Guitar),
        };

        var bassInfo = new InstrumentInfo
        {
            Type = Instrument.Bass,
            Notes = CreateInstrumentNotes(Instrument.Bass),
        };

        _instruments = new List<InstrumentInfo> { guitarInfo, bassInfo };
    }

    void LoadResources(IEnumerable<NoteInfo> notes)
    {
        foreach (var noteInfo in notes)
        {
            // Queued before the load call so the completion event can find it; a failed load is
            // dequeued and reported, and that note stays unplayable.
            _soundsToLoad.Add(noteInfo);
            try
            {
                _soundPool!.Load(noteInfo);
            }
            catch (Exception e)
            {
                _soundsToLoad.Remove(noteInfo);
                _telemetryService.TrackError(new Exception($"Sound load failed for {noteInfo.SoundResource}", e));
            }
        }
    }

    void SoundPool_LoadComplete(object? sender, SoundPool.LoadCompleteEventArgs e)
    {
        // The pool is shared, so completions for samples this service didn't queue aren't found in
        // the list and are ignored.
        if (_soundsToLoad.Count == 0)
        {
            return;
        }

        var sound = _soundsToLoad.Find(x => x.SoundId == e.SampleId);
        if (sound is not null)
        {
            sound.FinalizeLoad(e);
            _soundsToLoad.Remove(sound);
        }
    }

    /// <summary>
    /// A linear search that returns the first entry passing both filters, or null; without an
    /// instrument filter every instrument is searched in list order, guitar before bass.
    /// </summary>
    NoteInfo FindNote(Func<NoteInfo, bool> predicate, Func<InstrumentInfo, bool>? instrumentPredicate = null)
    {
        var notes = instrumentPredicate is null ? _instruments : _instruments.Where(instrumentPredicate);

        foreach (var instrument in notes)
        {
            foreach (var note in instrument.Notes)
            {
                if (predicate!(note))
                {
                    return note;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Tags the names in order starting at B, octave 0. Each next entry moves one NoteOffset step,
    /// wrapping modulo 12, and the octave goes up by one each time the new note is C. The first
    /// entry is therefore B octave 0, and the octave first rises at the C that follows. The name
    /// list must keep this same semitone order for the tags to match the samples.
    /// </summary>
    IEnumerable<NoteInfo> CreateInstrumentNotes(Instrument instrument)
    {
        NoteOffset currentNote;
        int currentOctave;
        List<string> resourceList;
        if (instrument == Instrument.Guitar)
        {
            currentNote = NoteOffset.B;
            currentOctave = 0;
            resourceList = _guitarNoteResources;
        }
        else if (instrument == Instrument.Bass)
        {
            currentNote = NoteOffset.B;
            currentOctave = 0;
            resourceList = _bassNoteResources;
        }
        else
        {
            // Any instrument other than guitar or bass is rejected.
            throw new ArgumentException("No such instrument");
        }

        var notes = new List<NoteInfo>();

        for (int i = 0; i < resourceList.Count; i++)
        {
            // For example 'GuitarNote_B0' becomes the sample path 'NoteSounds/GuitarNote_B0.mp3'.
            notes.Add(new NoteInfo { Note = currentNote, Octave = currentOctave, SoundResource = $"NoteSounds/{resourceList[i]}.mp3" });

            currentNote = (NoteOffset)(((int)currentNote + 1) % 12);
            if (currentNote == NoteOffset.C)
            {
                currentOctave += 1;
            }
        }

        return notes;
    }

    /// <summary>
    /// Entry order matters: position, not the text of the name, decides the note and octave each
    /// sample is tagged with.
    /// </summary>
    void InitializeGuitarNoteResourcesList()
    {
        _guitarNoteResources = new List<string>
        {
            "GuitarNote_B0",
            "GuitarNote_C1",
            "GuitarNote_CSharp1",
            "GuitarNote_D1",
            "GuitarNote_DSharp1",
            "GuitarNote_E1",
            "GuitarNote_F1",
            "GuitarNote_FSharp1",
            "GuitarNote_G1",
            "GuitarNote_GSharp1",
            "GuitarNote_A1",
            "GuitarNote_ASharp1",
            "GuitarNote_B1",
            "GuitarNote_C2",
            "GuitarNote_CSharp2",
            "GuitarNote_D2",
            "GuitarNote_DSharp2",
            "GuitarNote_E2",
            "GuitarNote_F2",
            "GuitarNote_FSharp2",
            "GuitarNote_G2",
            "GuitarNote_GSharp2",
            "GuitarNote_A2",
            "GuitarNote_ASharp2",
            "GuitarNote_B2",
            "GuitarNote_C3",
            "GuitarNote_CSharp3",
            "GuitarNote_D3",
            "GuitarNote_DSharp3",
            "GuitarNote_E3",
            "GuitarNote_F3",
            "GuitarNote_FSharp3",
            "GuitarNote_G3",
            "GuitarNote_GSharp3",
            "GuitarNote_A3",
            "GuitarNote_ASharp3",
            "GuitarNote_B3",
            "GuitarNote_C4",
            "GuitarNote_CSharp4",
            "GuitarNote_D4",
            "GuitarNote_DSharp4",
            "GuitarNote_E4",
            "GuitarNote_F4",
            "GuitarNote_FSharp4",
            "GuitarNote_G4",
            "GuitarNote_GSharp4",
            "GuitarNote_A4",
            "GuitarNote_ASharp4",
            "GuitarNote_B4",
            "GuitarNote_C5",
            "GuitarNote_CSharp5",
            "GuitarNote_D5",
            "GuitarNote_DSharp5",
            "GuitarNote_E5",
            "GuitarNote_F5",
            "GuitarNote_FSharp5",
            "GuitarNote_G5",
            "GuitarNote_GSharp5",
            "GuitarNote_A5",
            "GuitarNote_ASharp5",
            "GuitarNote_B5",
            "GuitarNote_C6",
            "GuitarNote_CSharp6",
            "GuitarNote_D6",
            "GuitarNote_DSharp6",
            "GuitarNote_E6",
            "GuitarNote_F6",
            "GuitarNote_FSharp6",
            "GuitarNote_G6",
            "GuitarNote_GSharp6",
            "GuitarNote_A6",
            "GuitarNote_ASharp6",
            "GuitarNote_B6",
            "GuitarNote_C7",
            "GuitarNote_CSharp7",
        };
    }

    /// <summary>
    /// Built the same way as the guitar list, so bass samples are tagged with the same note and
    /// octave sequence.
    /// </summary>
    void InitializeBassNoteResourcesList()
    {
        _bassNoteResources = new List<string>
        {
            "BassNote_B0",
            "BassNote_C1",
            "BassNote_CSharp1",
            "BassNote_D1",
            "BassNote_DSharp1",
            "BassNote_E1",
            "BassNote_F1",
            "BassNote_FSharp1",
            "BassNote_G1",
            "BassNote_GSharp1",
            "BassNote_A1",
            "BassNote_ASharp1",
            "BassNote_B1",
            "BassNote_C2",
            "BassNote_CSharp2",
            "BassNote_D2",
            "BassNote_DSharp2",
            "BassNote_E2",
            "BassNote_F2",
            "BassNote_FSharp2",
            "BassNote_G2",
            "BassNote_GSharp2",
            "BassNote_A2",
            "BassNote_ASharp2",
            "BassNote_B2",
            "BassNote_C3",
            "BassNote_CSharp3",
            "BassNote_D3",
            "BassNote_DSharp3",
            "BassNote_E3",
            "BassNote_F3",
            "BassNote_FSharp3",
            "BassNote_G3",
            "BassNote_GSharp3",
            "BassNote_A3",
            "BassNote_ASharp3",
            "BassNote_B3",
            "BassNote_C4",
            "BassNote_CSharp4",
            "BassNote_D4",
            "BassNote_DSharp4",
            "BassNote_E4",
            "BassNote_F4",
            "BassNote_FSharp4",
            "BassNote_G4",
            "BassNote_GSharp4",
            "BassNote_A4",
            "BassNote_ASharp4",
            "BassNote_B4",
            "BassNote_C5",
            "BassNote_CSharp5",
            "BassNote_D5",
            "BassNote_DSharp5",
            "BassNote_E5",
            "BassNote_F5",
            "BassNote_FSharp5",
            "BassNote_G5",
            "BassNote_GSharp5",
            "BassNote_A5",
            "BassNote_ASharp5",
            "BassNote_B5",
            "BassNote_C6",
            "BassNote_CSharp6",
            "BassNote_D6",
            "BassNote_DSharp6",
            "BassNote_E6",
            "BassNote_F6",
            "BassNote_FSharp6",
            "BassNote_G6",
            "BassNote_GSharp6",
            "BassNote_A6",
            "BassNote_ASharp6",
            "BassNote_B6",
            "BassNote_C7",
            "BassNote_CSharp7",
        };
    }
}
