/*
 * Converts fretboard locations to and from "fret,string" pairs joined by semicolons, so fret 3 on
 * string 5 and fret 2 on string 4 become "3,5;2,4".
 */
using GuitarFretboard.Controls.Fretboard;

namespace GuitarFretboard.Extensions;

static class FretboardLocationExtensions
{
	public static string Serialize(this IEnumerable<FretboardLocation> locations)
	{
		return string.Join(";", locations.Select(x => $"{x.Fret},{x.String}").ToList());
	}
	
	public static IEnumerable<FretboardLocation> DeserializeLocations(this string locations)
	{
		return locations.Split(';').Select(x =>
		{
			var parts = x.Split(',');
			return new FretboardLocation
			{
				Fret = int.Parse(parts[0]),
				String = int.Parse(parts[1])
			};
		}).ToList();
	}
}
