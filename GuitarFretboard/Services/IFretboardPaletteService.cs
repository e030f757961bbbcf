/*
 * Manages fretboard palettes. They can be read all at once, by id or by system name, added,
 * updated and deleted. A cache can be cleared or loaded on demand, and SeedAndMigrate prepares the
 * stored palettes.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IFretboardPaletteService
{
    Task<IEnumerable<FretboardPalette>> GetFretboardPalettes();
    Task<FretboardPalette> GetFretboardPalette(int id);
    Task<FretboardPalette> GetFretboardPaletteBySystemName(string systemName);
    Task DeleteFretboardPalette(int id);
    Task AddFretboardPalette(FretboardPalette fretboardPalette);
    Task UpdateFretboardPalette(FretboardPalette fretboardPalette);

    void ClearCache();
    Task LoadIntoCacheIfNeeded();
    Task SeedAndMigrate();
}
