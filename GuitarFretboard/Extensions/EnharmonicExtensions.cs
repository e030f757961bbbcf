/*
 * Converts signed accidental counts to display symbols or ASCII text and back, and gives the
 * accidental a note or interval offset implies. Positive counts are sharps and negative counts
 * flats. Sharp notes map to +1 and flattened intervals to −1.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions;

static class EnharmonicExtensions
{
	public static string EnharmonicToSharpFlat(this int enharmonic)
	{
		// Counts beyond this table fall back to a signed number, so 4 shows as "+4" and -5 as "-5"
		// instead of throwing.
		return enharmonic switch
		{
			0 => string.Empty,
			1 => "♯",
			2 => "𝄪",
			3 => "♯𝄪",
			-1 => "♭",
			-2 => "♭♭",
			-3 => "♭♭♭",
			_ => enharmonic > 0 ? $"+{enharmonic}" : $"{enharmonic}",
		};
	}

	public static string EnharmonicToStr(this int enharmonic)
	{
		// Unlike the symbol form, this throws outside −3..3; StrToEnharmonic reverses it for every
		// nonzero count, but not for 0, whose empty string it rejects.
		return enharmonic switch
		{
			0 => string.Empty,
			1 => "#",
			2 => "x",
			3 => "#x",
			-1 => "b",
			-2 => "bb",
			-3 => "bbb",
			_ => throw new NotSupportedException("Such enharmonic isn't supported")
		};
	}

	public static int StrToEnharmonic(this string str)
	{
		return str switch
		{
			"b" => -1,
			"bb" => -2,
			"bbb" => -3,
			"#" => 1,
			"x" => 2,
			"#x" => 3,
			_ => throw new NotSupportedException("Such enharmonic isn't supported")
		};
	}

	public static int ToEnharmonic(this NoteOffset note)
	{
		return note switch
		{
			NoteOffset.A => 0,
			NoteOffset.ASharp => 1,
			NoteOffset.B => 0,
			NoteOffset.C => 0,
			NoteOffset.CSharp => 1,
			NoteOffset.D => 0,
			NoteOffset.DSharp => 1,
			NoteOffset.E => 0,
			NoteOffset.F => 0,
			NoteOffset.FSharp => 1,
			NoteOffset.G => 0,
			NoteOffset.GSharp => 1,
			_ => throw new NotSupportedException("No such note")
		};
	}

	public static int ToEnharmonic(this IntervalOffset intervalOffset)
	{
		return intervalOffset switch
		{
			IntervalOffset.Unison => 0,
			IntervalOffset.FlatSecond => -1,
			IntervalOffset.Second => 0,
			IntervalOffset.FlatThird => -1,
			IntervalOffset.Third => 0,
			IntervalOffset.PerfectFourth => 0,
			IntervalOffset.Tritone => -1,
			IntervalOffset.PerfectFifth => 0,
			IntervalOffset.FlatSixth => -1,
			IntervalOffset.Sixth => 0,
			IntervalOffset.FlatSeventh => -1,
			IntervalOffset.Seventh => 0,
			_ => throw new NotImplementedException("Interval isn't supported")
		};
	}
}
