/*
 * Stores scale palettes as database rows and returns them mapped to domain objects. Reads go
 * through an in-memory list of rows that is filled lazily; single lookups check that list first
 * and query the database when it is not loaded or has no match. Add, update and delete write to
 * the database and then clear the list so the next read reloads it. SeedAndMigrate replaces the
 * system rows with seed data and moves the selected-palette setting to the new row with the same
 * system name.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;

namespace GuitarFretboard.Services;
internal class ScalePaletteService : IScalePaletteService
{
    private readonly IDatabaseService _databaseService;
    private readonly ISeedDataService _seedDataService;
    private readonly ISettingsService _settingsService;

    /// <summary>
    /// Null means not loaded: LoadIntoCacheIfNeeded fills it with every row and ClearCache resets
    /// it.
    /// </summary>
    private IEnumerable<Models.Database.ScalePalette> _scalePalettesCache;

    public ScalePaletteService(IDatabaseService databaseService, ISeedDataService seedDataService, ISettingsService settingsService)
    {
        _databaseService = databaseService;
        _seedDataService = seedDataService;
        _settingsService = settingsService;
    }

    public async Task<IEnumerable<Models.ScalePalette>> GetScalePalettes()
    {
        await LoadIntoCacheIfNeeded();
        
        // ToList runs the mapping here, so callers get a list rather than a deferred query over
        // the cached rows.
        return _scalePalettesCache.Select(x => Mappers.ToDomain(x)).ToList();
    }

    public async Task<Models.ScalePalette> GetScalePalette(int id)
    {
        // A lookup does not load the cache; with no cache it goes straight to the database.
        if (_scalePalettesCache != null)
        {
            Models.Database.ScalePalette scachePalette = _scalePalettesCache.FirstOrDefault(x => x.Id == id);
            if (scachePalette != null)
                return Mappers.ToDomain(scachePalette);
        }

        Models.Database.ScalePalette dbSP = await _databaseService.Connection.FindAsync<Models.Database.ScalePalette>(id);
        return dbSP != null ? Mappers.ToDomain(dbSP) : null;
    }

    public async Task<Models.ScalePalette> GetScalePaletteBySystemName(string systemName)
    {
        if (_scalePalettesCache != null)
        {
            Models.Database.ScalePalette scachePalette = _scalePalettesCache.FirstOrDefault(x => x.SystemName == systemName);
            if (scachePalette != null)
                return Mappers.ToDomain(scachePalette);
        }

        Models.Database.ScalePalette dbSP = await _databaseService.Connection.FindAsync<Models.Database.ScalePalette>(x => x.SystemName == systemName);
        return dbSP != null ? Mappers.ToDomain(dbSP) : null;
    }

    public async Task DeleteScalePalette(int id)
    {
        await _databaseService.Connection.DeleteAsync<Models.Database.ScalePalette>(id);

        ClearCache();
    }

    public async Task AddScalePalette(Models.ScalePalette scalePalette)
    {
        // Only user palettes count toward the new order. With user orders 0, 2 and 5 the new
        // palette gets 6; with none it gets 0.
        List<Models.ScalePalette> userScalePalettes = (await GetScalePalettes()).Where(x => !x.IsSystem).ToList();

        int order = userScalePalettes.Any() ? userScalePalettes.Max(x => x.Order) + 1 : 0;

        Models.Database.ScalePalette dbScalePalette = scalePalette.ToDB();
        dbScalePalette.Order = order;

        await _databaseService.Connection.InsertAsync(dbScalePalette);

        // The caller's object gets the Id of the database row that was just inserted.
        scalePalette.Id = dbScalePalette.Id;

        ClearCache();
    }

    public async Task UpdateScalePalette(Models.ScalePalette scalePalette)
    {
        await _databaseService.Connection.UpdateAsync(scalePalette.ToDB());

        ClearCache();
    }

    public void ClearCache()
    {
        _scalePalettesCache = null;
    }

    public async Task LoadIntoCacheIfNeeded()
    {
        if (_scalePalettesCache == null)
            _scalePalettesCache = await _databaseService.Connection.Table<Models.Database.ScalePalette>().ToListAsync();
    }

    public async Task SeedAndMigrate()
    {
        //Get ScalePalettes from the database
        List<Models.Database.ScalePalette> scalePalettesDB = await _databaseService.Connection.Table<Models.Database.ScalePalette>().ToListAsync();

        //We need to migrate the selected scale palette id from before
        List<Models.Database.ScalePalette> systemScalePalettes = scalePalettesDB.Where(x => x.IsSystem).ToList();
        // Captured before the transaction deletes the old system rows, whose ids will not exist
        // afterwards.
        Models.Database.ScalePalette selectedSystemScalePalette = systemScalePalettes.FirstOrDefault(x => x.Id == _settingsService.SelectedScalePaletteId);

        List<Models.Database.ScalePalette> dbScalePalettes = _seedDataService.ScalePalettes.Select(x => x.ToDB()).ToList();
        int order = 0;
        // Seed palettes are numbered 0, 1, 2 and so on, in seed-list order.
        dbScalePalettes.ForEach(x => x.Order = order++);

        //Delete system scale palettes and then insert all
        await _databaseService.Connection.RunInTransactionAsync((connection) =>
        {
            // Deletion and insertion run in one transaction, so they are committed together.
            systemScalePalettes.ForEach(x => connection.Delete(x));
            connection.InsertAll(dbScalePalettes, true);
        });
        
        // If the selected palette was a user palette, it is not a system match and the setting is
        // left alone.
        if (selectedSystemScalePalette != null) 
        {
            //Select the new corresponding selected scale palette
            _settingsService.SelectedScalePaletteId = dbScalePalettes.FirstOrDefault(x => x.SystemName == selectedSystemScalePalette.SystemName)?.Id ?? 0;
        }

        _settingsService.ScalePalettesMigrated = true;
    }
}
