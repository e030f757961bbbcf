/*
 * Holds fixed music data: note counts, spelling-option strings for intervals and notes, ordered
 * note lists, and a frequency table filled by the static constructor. The table maps 75
 * frequencies in Hz, from B0 to C#7, to a note and octave. GetNoteInfoByFrequency does a
 * nearest-match lookup over that table.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Constants;

internal static class MusicConstants
{
	public const int NumberOfNotes = 12;
	public const int NumberOfPureNotes = 7;

	/// <summary>
	/// There are 12 space-separated groups, one for each semitone starting from the root "1".
	/// Within a group, '|' separates spellings of the same distance, such as "b3|#2|#9".
	/// </summary>
	public const string IntervalsOptions = "1 b2|#1|b9 2|bb3|9 b3|#2|#9 3|b4|b11 4|#3|11 b5|#4|#11 5 b6|#5|b13 6|bb7|13 b7|#6|#13 7";

	/// <summary>
	/// The adjacent literals are concatenated, and each piece keeps a trailing space, so splitting
	/// on spaces yields 12 groups. They run in the same chromatic order as Notes, with the first
	/// group being C and its enharmonic spellings.
	/// </summary>
	public const string NotesOptions = "A#x|B#|C|Dbb " +
		"Bx|C#|Db|Ebbb " +
		"B#x|Cx|D|Ebb|Fbbb " +
		"C#x|D#|Eb|Fbb " +
		"Dx|E|Fb|Gbbb " +
		"D#x|E#|F|Gbb " +
		"Ex|F#|Gb|Abbb " +
		"E#x|Fx|G|Abb " +
		"F#x|G#|Ab|Bbbb " +
		"Gx|A|Bbb|Cbbb " +
		"G#x|A#|Bb|Cbb " +
		"Ax|B|Cb|Dbbb";

	/// <summary>
	/// These are the 12 chromatic offsets from C upward, in the same order as the NotesOptions
	/// groups.
	/// </summary>
	public static IEnumerable<NoteOffset> Notes = [ NoteOffset.C, NoteOffset.CSharp, NoteOffset.D, NoteOffset.DSharp,
			NoteOffset.E, NoteOffset.F, NoteOffset.FSharp, NoteOffset.G, NoteOffset.GSharp, NoteOffset.A, NoteOffset.ASharp, NoteOffset.B ];

	public static IEnumerable<PureNote> PureNotes = [ PureNote.C, PureNote.D, PureNote.E, PureNote.F, PureNote.G, PureNote.A, PureNote.B ];

	/// <summary>
	/// The table is keyed by frequency, so each frequency may appear only once. The lookup below
	/// depends on enumerating entries in ascending frequency, which is the order the constructor
	/// adds them.
	/// </summary>
	public static Dictionary<double, NoteOffsetWithOctave> NoteFrequencies { get; set; } = new Dictionary<double, NoteOffsetWithOctave>();

	/// <summary>
	/// The entries are added strictly ascending, beginning with the single B0 entry, then 12 notes
	/// for each octave from 1 to 6, then C7 and C#7.
	/// </summary>
	static MusicConstants()
	{
		AddNoteFrequency(NoteOffset.B, 0, 30.87);
		AddNoteFrequency(NoteOffset.C, 1, 32.7);
		AddNoteFrequency(NoteOffset.CSharp, 1, 34.65);
		AddNoteFrequency(NoteOffset.D, 1, 36.71);
		AddNoteFrequency(NoteOffset.DSharp, 1, 38.89);
		AddNoteFrequency(NoteOffset.E, 1, 41.20);
		AddNoteFrequency(NoteOffset.F, 1, 43.65);
		AddNoteFrequency(NoteOffset.FSharp, 1, 46.25);
		AddNoteFrequency(NoteOffset.G, 1, 49);
		AddNoteFrequency(NoteOffset.GSharp, 1, 51.91);
		AddNoteFrequency(NoteOffset.A, 1, 55);
		AddNoteFrequency(NoteOffset.ASharp, 1, 58.27);
		AddNoteFrequency(NoteOffset.B, 1, 61.74);
		AddNoteFrequency(NoteOffset.C, 2, 65.41);
		AddNoteFrequency(NoteOffset.CSharp, 2, 69.30);
		AddNoteFrequency(NoteOffset.D, 2, 73.42);
		AddNoteFrequency(NoteOffset.DSharp, 2, 77.78);
		AddNoteFrequency(NoteOffset.E, 2, 82.41);
		AddNoteFrequency(NoteOffset.F, 2, 87.31);
		AddNoteFrequency(NoteOffset.FSharp, 2, 92.50);
		AddNoteFrequency(NoteOffset.G, 2, 98);
		AddNoteFrequency(NoteOffset.GSharp, 2, 103.83);
		AddNoteFrequency(NoteOffset.A, 2, 110);
		AddNoteFrequency(NoteOffset.ASharp, 2, 116.54);
		AddNoteFrequency(NoteOffset.B, 2, 123.47);
		AddNoteFrequency(NoteOffset.C, 3, 130.81);
		AddNoteFrequency(NoteOffset.CSharp, 3, 138.59);
		AddNoteFrequency(NoteOffset.D, 3, 146.83);
		AddNoteFrequency(NoteOffset.DSharp, 3, 155.56);
		AddNoteFrequency(NoteOffset.E, 3, 164.81);
		AddNoteFrequency(NoteOffset.F, 3, 174.61);
		AddNoteFrequency(NoteOffset.FSharp, 3, 185);
		AddNoteFrequency(NoteOffset.G, 3, 196);
		AddNoteFrequency(NoteOffset.GSharp, 3, 207.65);
		AddNoteFrequency(NoteOffset.A, 3, 220);
		AddNoteFrequency(NoteOffset.ASharp, 3, 233.08);
		AddNoteFrequency(NoteOffset.B, 3, 246.94);
		AddNoteFrequency(NoteOffset.C, 4, 261.63);
		AddNoteFrequency(NoteOffset.CSharp, 4, 277.18);
		AddNoteFrequency(NoteOffset.D, 4, 293.66);
		AddNoteFrequency(NoteOffset.DSharp, 4, 311.13);
		AddNoteFrequency(NoteOffset.E, 4, 329.63);
		AddNoteFrequency(NoteOffset.F, 4, 349.23);
		AddNoteFrequency(NoteOffset.FSharp, 4, 369.99);
		AddNoteFrequency(NoteOffset.G, 4, 392);
		AddNoteFrequency(NoteOffset.GSharp, 4, 415.30);
		AddNoteFrequency(NoteOffset.A, 4, 440);
		AddNoteFrequency(NoteOffset.ASharp, 4, 466.16);
		AddNoteFrequency(NoteOffset.B, 4, 493.88);
		AddNoteFrequency(NoteOffset.C, 5, 523.25);
		AddNoteFrequency(NoteOffset.CSharp, 5, 554.37);
		AddNoteFrequency(NoteOffset.D, 5, 587.33);
		AddNoteFrequency(NoteOffset.DSharp, 5, 622.25);
		AddNoteFrequency(NoteOffset.E, 5, 659.25);
		AddNoteFrequency(NoteOffset.F, 5, 698.46);
		AddNoteFrequency(NoteOffset.FSharp, 5, 739.99);
		AddNoteFrequency(NoteOffset.G, 5, 783.99);
		AddNoteFrequency(NoteOffset.GSharp, 5, 830.61);
		AddNoteFrequency(NoteOffset.A, 5, 880);
		AddNoteFrequency(NoteOffset.ASharp, 5, 932.33);
		AddNoteFrequency(NoteOffset.B, 5, 987.77);
		AddNoteFrequency(NoteOffset.C, 6, 1046.50);
		AddNoteFrequency(NoteOffset.CSharp, 6, 1108.73);
		AddNoteFrequency(NoteOffset.D, 6, 1174.66);
		AddNoteFrequency(NoteOffset.DSharp, 6, 1244.51);
		AddNoteFrequency(NoteOffset.E, 6, 1318.51);
		AddNoteFrequency(NoteOffset.F, 6, 1396.91);
		AddNoteFrequency(NoteOffset.FSharp, 6, 1479.98);
		AddNoteFrequency(NoteOffset.G, 6, 1567.98);
		AddNoteFrequency(NoteOffset.GSharp, 6, 1661.22);
		AddNoteFrequency(NoteOffset.A, 6, 1760);
		AddNoteFrequency(NoteOffset.ASharp, 6, 1864.66);
		AddNoteFrequency(NoteOffset.B, 6, 1975.53);
		AddNoteFrequency(NoteOffset.C, 7, 2093);
		AddNoteFrequency(NoteOffset.CSharp, 7, 2217.46);
	}

	/// <summary>
	/// Walks the table from the lowest frequency and keeps the closest entry so far. It stops as
	/// soon as the difference starts growing, because with ascending keys no later entry can be
	/// closer. For example, 445 Hz gives 5 for A4 and then 21.16 for A#4, so A4 is returned. Input
	/// below 30.87 yields B0, and input above 2217.46 yields C#7 after the full walk. An empty
	/// table makes First() throw.
	/// </summary>
	public static NoteOffsetWithOctave GetNoteInfoByFrequency(double frequency)
	{
		double closest = Math.Abs(NoteFrequencies.First().Key - frequency);
		NoteOffsetWithOctave note = NoteFrequencies.First().Value;

		foreach (var d in NoteFrequencies)
		{
			double diff = Math.Abs(d.Key - frequency);

			if (diff > closest)
				return note;

			// Because of the <=, an exact tie between two neighbours resolves to the later, higher
			// note.
			if (diff <= closest)
			{
				closest = diff;
				note = d.Value;
			}
		}

		return note;
	}

	private static void AddNoteFrequency(NoteOffset note, int octave, double frequency)
	{
		// Dictionary.Add throws on a duplicate frequency, so adding an existing value a second
		// time would make the type initializer fail.
		NoteFrequencies.Add(frequency,
			new NoteOffsetWithOctave
			{
				Note = note,
				Octave = octave
			});
	}
}
