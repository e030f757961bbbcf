/*
 * Part of the seed data service, declaring one placeholder token constant.
 */
using Microsoft.Maui.Controls;

namespace GuitarFretboard.Services;

internal partial class SeedDataService : ISeedDataService
{
	private const string KeyTemplate = "{key}";
}
