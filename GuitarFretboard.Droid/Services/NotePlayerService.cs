/*
 * Plays single guitar or bass notes from sound resources through an Android SoundPool. At
 * construction it builds, for each instrument, a chromatic list of note records that pair a note
 * and octave with a resource ID. Load releases whatever was loaded before and queues the chosen
 * instrument's samples. Loading finishes asynchronously, and the LoadComplete handler marks each
 * sample ready when it arrives. PlayNote sounds a note only if it belongs to the selected
 * instrument and its sample has finished loading, so calls made before that return silently.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Media;
using GuitarFretboard.Models;
using GuitarFretboard.Services;

namespace GuitarFretboard.Droid.Services
{
    public class NotePlayerService : INotePlayerService
    {
        private List<int> _guitarNoteResources;
        private List<int> _bassNoteResources;

        private SoundPool _soundPool;
        private Instrument? _selectedInstrument;
        private IEnumerable<InstrumentInfo> _instruments;

        public NotePlayerService()
        {
            // The resource lists must be filled before InitializeInstruments, which reads them to
            // build the note records.
            InitializeGuitarNoteResourcesList();
            InitializeBassNoteResourcesList();
            InitializeAudio();
            InitializeInstruments();
        }

        public void Load(Instrument instrument)
        {
            // Loading the instrument that is already selected does nothing, so its samples are not
            // loaded twice.
            if (instrument == _selectedInstrument)
            {
                return;
            }
            // Unload also resets the selection, which is why it runs before the new instrument is
            // stored.
            Unload();
            _selectedInstrument = instrument;
            // First throws if no record has this type; records exist only for Guitar and Bass.
            var notes = _instruments.First(x => x.Type == instrument).Notes;
            LoadResources(notes);
        }

        public void PlayNote(Note note, int octave)
        {
            var noteInfo = FindNote(
                predicate: x => x.Note == note
                && x.Octave == octave
                && x.IsLoaded,
                instrumentPredicate: x => x.Type == _selectedInstrument
            );
            if (noteInfo is null)
            {
                return;
            }
            // Full left and right volume, priority 0, no looping and normal playback rate.
            _soundPool.Play(noteInfo.SoundId, 1, 1, 0, 0, 1);
        }

        /// <summary>
        /// Releases every loaded sample of both instruments and clears the selection, so PlayNote
        /// plays nothing until Load is called again.
        /// </summary>
        public void Unload()
        {
            foreach (var instrument in _instruments)
            {
                foreach (var note in instrument.Notes)
                {
                    if (note.IsLoaded)
                    {
                        _soundPool.Unload(note.SoundId);
                        note.IsLoaded = false;
                    }
                }
            }
            _selectedInstrument = null;
        }

        private void InitializeInstruments()
        {
            var guitar = new InstrumentInfo
            {
                Type = GuitarFretboard.Models.Instrument.Guitar,
                Notes = CreateInstrumentNotes(GuitarFretboard.Models.Instrument.Guitar)
            };

            var bass = new InstrumentInfo
            {
                Type = GuitarFretboard.Models.Instrument.Bass,
                Notes = CreateInstrumentNotes(GuitarFretboard.Models.Instrument.Bass)
            };

            _instruments = new List<InstrumentInfo>
            {
                guitar,
                bass
            };
        }

        private void InitializeAudio()
        {
            var audioAttributes = new AudioAttributes.Builder()
                .SetUsage(AudioUsageKind.Media)
                .SetContentType(AudioContentType.Music)
                .Build();
            _soundPool = new SoundPool.Builder()
                .SetMaxStreams(10)
                .SetAudioAttributes(audioAttributes)
                .Build();
            _soundPool.LoadComplete += SoundPool_LoadComplete;
        }

        private void LoadResources(IEnumerable<NoteInfo> notes)
        {
            foreach (var note in notes)
            {
                // Load returns a sample ID at once; the sample becomes playable only after
                // LoadComplete reports it.
                note.SoundId = _soundPool.Load(Application.Context, note.SoundResource, 0);
            }
        }

        private void SoundPool_LoadComplete(object sender, SoundPool.LoadCompleteEventArgs e)
        {
            // A non-zero status means the load failed, and the note stays unplayable.
            if (e.Status != 0)
            {
                return;
            }
            // Searches both instruments, matching on the sample ID the pool reports.
            var noteInfo = FindNote(x => x.SoundId == e.SampleId);
            if (noteInfo is not null)
            {
                noteInfo.IsLoaded = true;
            }
        }

        /// <summary>
        /// Returns the first note that satisfies predicate, looking only in instruments that pass
        /// instrumentPredicate when one is given, or null if none match.
        /// </summary>
        private NoteInfo FindNote(Func<NoteInfo, bool> predicate, Func<InstrumentInfo, bool> instrumentPredicate = null)
        {
            var instruments = instrumentPredicate is null ? _instruments : _instruments.Where(instrumentPredicate);
            foreach (var instrument in instruments)
            {
                foreach (var note in instrument.Notes)
                {
                    if (predicate(note))
                    {
                        return note;
                    }
                }
            }
            return null;
        }

        private IEnumerable<NoteInfo> CreateInstrumentNotes(Instrument instrument)
        {
            Note firstNote;
            int firstOctave;
            List<int> soundResources;
            // Both instruments start at E in octave 0; they differ only in their resource lists.
            if (instrument == GuitarFretboard.Models.Instrument.Guitar)
            {
                firstNote = Note.E;
                firstOctave = 0;
                soundResources = _guitarNoteResources;
            }
            else if (instrument == GuitarFretboard.Models.Instrument.Bass)
            {
                firstNote = Note.E;
                firstOctave = 0;
                soundResources = _bassNoteResources;
            }
            else
            {
                throw new ArgumentException("No such instrument");
            }

            var notes = new List<NoteInfo>();
            // One record is made per resource; each list below holds 75 IDs, so each instrument
            // gets 75 notes.
            for (int i = 0; i < soundResources.Count; i++)
            {
                notes.Add(new NoteInfo
                {
                    Note = firstNote,
                    Octave = firstOctave,
                    SoundResource = soundResources[i],
                });
                // Steps to the next of twelve note values and wraps after the last one; the octave
                // increases each time the step lands on C.
                firstNote = (Note)(((int)firstNote + 1) % 12);
                if (firstNote == Note.C)
                    firstOctave++;
            }
            return notes;
        }

        /// <summary>
        /// The entry at index i is the sample for the i-th note counted from the instrument's first
        /// note.
        /// </summary>
        private void InitializeGuitarNoteResourcesList()
        {
            _guitarNoteResources = new List<int>
            {
                2131624024, 2131624031, 2131624038, 2131624045, 2131624051, 2131624057, 2131624063, 2131624069, 2131624075, 2131624081, 2131624012, 2131624018,
                2131624025, 2131624032, 2131624039, 2131624046, 2131624052, 2131624058, 2131624064, 2131624070, 2131624076, 2131624082, 2131624013, 2131624019,
                2131624026, 2131624033, 2131624040, 2131624047, 2131624053, 2131624059, 2131624065, 2131624071, 2131624077, 2131624083, 2131624014, 2131624020,
                2131624027, 2131624034, 2131624041, 2131624048, 2131624054, 2131624060, 2131624066, 2131624072, 2131624078, 2131624084, 2131624015, 2131624021,
                2131624028, 2131624035, 2131624042, 2131624049, 2131624055, 2131624061, 2131624067, 2131624073, 2131624079, 2131624085, 2131624016, 2131624022,
                2131624029, 2131624036, 2131624043, 2131624050, 2131624056, 2131624062, 2131624068, 2131624074, 2131624080, 2131624086, 2131624017, 2131624023,
                2131624030, 2131624037, 2131624044
            };
        }

        private void InitializeBassNoteResourcesList()
        {
            _bassNoteResources = new List<int>
            {
                2131623948, 2131623955, 2131623962, 2131623969, 2131623975, 2131623981, 2131623987, 2131623993, 2131623999, 2131624005, 2131623936, 2131623942,
                2131623949, 2131623956, 2131623963, 2131623970, 2131623976, 2131623982, 2131623988, 2131623994, 2131624000, 2131624006, 2131623937, 2131623943,
                2131623950, 2131623957, 2131623964, 2131623971, 2131623977, 2131623983, 2131623989, 2131623995, 2131624001, 2131624007, 2131623938, 2131623944,
                2131623951, 2131623958, 2131623965, 2131623972, 2131623978, 2131623984, 2131623990, 2131623996, 2131624002, 2131624008, 2131623939, 2131623945,
                2131623952, 2131623959, 2131623966, 2131623973, 2131623979, 2131623985, 2131623991, 2131623997, 2131624003, 2131624009, 2131623940, 2131623946,
                2131623953, 2131623960, 2131623967, 2131623974, 2131623980, 2131623986, 2131623992, 2131623998, 2131624004, 2131624010, 2131623941, 2131623947,
                2131623954, 2131623961, 2131623968
            };
        }

        /// <summary>
        /// A mutable record for one note. SoundId is set when the sample is queued for loading, and
        /// IsLoaded is set by LoadComplete and cleared by Unload.
        /// </summary>
        private class NoteInfo
        {
            public Note Note { get; set; }

            public int Octave { get; set; }

            public int SoundResource { get; set; }

            public int SoundId { get; set; }

            public bool IsLoaded { get; set; }
        }

        private class InstrumentInfo
        {
            public Instrument Type { get; set; }

            public IEnumerable<NoteInfo> Notes { get; set; }
        }
    }
}
