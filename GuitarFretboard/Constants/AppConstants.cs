/*
 * Holds app-wide limits and defaults: the daily count of demo trainer melodies, fret and string
 * count bounds, the lowest and highest supported notes, two per-string gauge lists and the tempo
 * range with its picker options.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Constants;

static class AppConstants
{
	public const int NumberOfDemoTrainerMelodiesPerDay = 10;

	public const int MaxNumberOfFrets = 24;
	public const int MinNumberOfFrets = 12;
	public const int MaxNumberOfStrings = 14;

	public static NoteWithEnharmonicAndOctave LowestSupportedNote = new NoteWithEnharmonicAndOctave() { Note = PureNote.B, Octave = 0 };
	public static NoteWithEnharmonicAndOctave HighestSupportedNote = new NoteWithEnharmonicAndOctave() { Note = PureNote.C, Enharmonic = 1, Octave = 7 };
	/// <summary>
	/// Both gauge lists hold exactly MaxNumberOfStrings (14) entries, one per possible string. This
	/// list grows through its first six values, then repeats its largest value for every remaining
	/// string; the other list uses one value for all strings.
	/// </summary>
	public static List<float> StringsGauges = new List<float>(MaxNumberOfStrings) { 2.0f, 2.4444444f, 3.5555556f, 5.3333335f, 7.111111f, 9.333333f, 10.222222f, 10.222222f, 10.222222f, 10.222222f, 10.222222f, 10.222222f, 10.222222f, 10.222222f };
	public static List<float> StringsEqualGauges = new List<float>(MaxNumberOfStrings) { 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f, 5.3333335f };
	public static int MinBpm = 40;
	public static int MaxBpm = 300;
	/// <summary>
	/// The options are written out rather than computed: 27 entries stepping by 10 from MinBpm (40)
	/// to MaxBpm (300), kept as strings for a picker.
	/// </summary>
	public static string[] BpmOptions = { "40", "50", "60", "70", "80", "90", "100", "110", "120", "130", "140", "150", "160", "170", "180", "190", "200", "210", "220", "230", "240", "250", "260", "270", "280", "290", "300" };
}
