/*
 * Turns enum values into display text, from a Description attribute, the member name, or a list
 * indexed by the enum's integer value.
 */
using System.ComponentModel;

namespace GuitarFretboard.Extensions;

static class EnumExtensions
{
	public static string GetDescription(this Enum value)
	{
		if (value.GetType().GetField(value.ToString())!.GetCustomAttributes(typeof(DescriptionAttribute), false) is
				DescriptionAttribute[] attrs &&
			attrs.Any())
		{
			return attrs.First().Description;
		}

		return value.ToString();
	}

	public static string? MapToString(this Enum value, List<string>? map)
	{
		if (map == null)
		{
			return null;
		}

		var key = Convert.ToInt32(value);
		return map[key];
	}
}
