/*
 * Manages scale palettes. They can be read all at once, by id or by system name, added, updated
 * and deleted. A cache can be cleared or loaded on demand, and SeedAndMigrate prepares the stored
 * palettes.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IScalePaletteService
{
    Task<IEnumerable<ScalePalette>> GetScalePalettes();

    Task<ScalePalette> GetScalePalette(int id);
    Task<ScalePalette> GetScalePaletteBySystemName(string systemName);

    Task DeleteScalePalette(int id);

    Task AddScalePalette(ScalePalette scalePalette);
    Task UpdateScalePalette(ScalePalette scalePalette);

    void ClearCache();
    Task LoadIntoCacheIfNeeded();
    Task SeedAndMigrate();
}
