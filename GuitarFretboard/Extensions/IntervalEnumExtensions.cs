/*
 * Converts interval offsets to scale-degree tokens such as "b3" or "5" and back, and joins lists
 * of them with single spaces. The single and list methods mirror each other, so deserializing a
 * serialized list restores it. Intervals holds every supported offset from unison to seventh.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Extensions;

static class IntervalEnumExtensions
{
	public static string Serialize(this IntervalOffset intervalOffset)
	{
		return intervalOffset switch
		{
			IntervalOffset.Unison => "1",
			IntervalOffset.FlatSecond => "b2",
			IntervalOffset.Second => "2",
			IntervalOffset.FlatThird => "b3",
			IntervalOffset.Third => "3",
			IntervalOffset.PerfectFourth => "4",
			IntervalOffset.Tritone => "b5",
			IntervalOffset.PerfectFifth => "5",
			IntervalOffset.FlatSixth => "b6",
			IntervalOffset.Sixth => "6",
			IntervalOffset.FlatSeventh => "b7",
			IntervalOffset.Seventh => "7",
			_ => throw new NotSupportedException("No such interval offset")
		};
	}
	
	/// <summary>
	/// Tokens must match exactly and are case-sensitive; anything else, such as "#4", throws.
	/// </summary>
	public static IntervalOffset DeserializeIntervalOffset(this string serializedIntervalOffset)
	{
		return serializedIntervalOffset switch
		{
			"1" => IntervalOffset.Unison,
			"b2" => IntervalOffset.FlatSecond,
			"2" => IntervalOffset.Second,
			"b3" => IntervalOffset.FlatThird,
			"3" => IntervalOffset.Third,
			"4" => IntervalOffset.PerfectFourth,
			"b5" => IntervalOffset.Tritone,
			"5" => IntervalOffset.PerfectFifth,
			"b6" => IntervalOffset.FlatSixth,
			"6" => IntervalOffset.Sixth,
			"b7" => IntervalOffset.FlatSeventh,
			"7" => IntervalOffset.Seventh,
			_ => throw new NotSupportedException("No such interval offset")
		};
	}

	public static string Serialize(this IEnumerable<IntervalOffset> intervalOffsets)
	{
		return string.Join(" ", intervalOffsets.Select(x => x.Serialize()));
	}
	
	public static IEnumerable<IntervalOffset> DeserializeIntervalOffsets(this string serializedIntervalOffsets)
	{
		// Blank input yields an empty array, because splitting "" would give one empty token that
		// DeserializeIntervalOffset rejects.
		if (string.IsNullOrWhiteSpace(serializedIntervalOffsets))
		{
			return Array.Empty<IntervalOffset>();
		}

		// The separator is exactly one space, so doubled spaces leave empty tokens that throw; "1
		// b3 5" gives Unison, FlatThird, PerfectFifth.
		return serializedIntervalOffsets.Split(" ").Select(DeserializeIntervalOffset).ToList();
	}

	public static readonly IntervalOffset[] Intervals =
	[
		IntervalOffset.Unison, IntervalOffset.FlatSecond, IntervalOffset.Second, IntervalOffset.FlatThird,
		IntervalOffset.Third, IntervalOffset.PerfectFourth, IntervalOffset.Tritone, IntervalOffset.PerfectFifth,
		IntervalOffset.FlatSixth, IntervalOffset.Sixth, IntervalOffset.FlatSeventh, IntervalOffset.Seventh
	];
}
