/*
 * Manages fretboard color palettes in SQLite: built-in system palettes that come from seed data,
 * and custom palettes the user creates. A lazily loaded cache holds the whole table, and every
 * write clears it. Lookups by Id or system name check the cache first and fall back to the
 * database on a miss. SeedAndMigrate replaces all system rows with the current seed set and moves
 * the selected-palette setting to the new row with the same system name.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace GuitarFretboard.Services
{
    class FretboardPaletteService : IFretboardPaletteService
    {
        private readonly IDatabaseService _databaseService;
        private readonly ISeedDataService _seedDataService;
        private readonly ISettingsService _settingsService;

        private IEnumerable<Models.Database.FretboardPalette> _fretboardPalettesCache;

        public FretboardPaletteService(IDatabaseService databaseService, ISeedDataService seedDataService, ISettingsService settingsService)
        {
            _databaseService = databaseService;
            _seedDataService = seedDataService;
            _settingsService = settingsService;
        }

        public async Task<IEnumerable<Models.FretboardPalette>> GetFretboardPalettes()
        {
            await LoadIntoCacheIfNeeded();

            return _fretboardPalettesCache.Select(x => x.ToDomain()).ToList();
        }

        public async Task<Models.FretboardPalette> GetFretboardPalette(int id)
        {
            // If the cache is not loaded or lacks the Id, the lookup falls through to FindAsync;
            // null comes back only when the database has no such row.
            if (_fretboardPalettesCache is not null)
            {
                var dbFretboardPalette = _fretboardPalettesCache.FirstOrDefault(x => x.Id == id);

                if (dbFretboardPalette is not null)
                {
                    return dbFretboardPalette.ToDomain();
                }
            }

            return (await _databaseService.Connection.FindAsync<Models.Database.FretboardPalette>(id))?.ToDomain();
        }

        public async Task<Models.FretboardPalette> GetFretboardPaletteBySystemName(string systemName)
        {
            if (_fretboardPalettesCache is not null)
            {
                var dbFretboardPalette = _fretboardPalettesCache.FirstOrDefault(x => x.SystemName == systemName);

                if (dbFretboardPalette is not null)
                {
                    return dbFretboardPalette.ToDomain();
                }
            }

            return (await _databaseService.Connection.FindAsync<Models.Database.FretboardPalette>(x => x.SystemName == systemName))?.ToDomain();
        }

        public async Task DeleteFretboardPalette(int id)
        {
            await _databaseService.Connection.DeleteAsync<Models.Database.FretboardPalette>(id);

            ClearCache();
        }

        public async Task AddFretboardPalette(Models.FretboardPalette fretboardPalette)
        {
            // Order is counted among custom palettes only, because system palettes take their
            // order from seed data. For example, custom orders 0 and 2 give 3, and no custom
            // palettes give 0. This call also fills the cache.
            var customFretboardPalettes = (await GetFretboardPalettes()).Where(x => x.IsSystem == false).ToList();
            var nextOrderID = customFretboardPalettes.Any() ? customFretboardPalettes.Max(x => x.Order) + 1 : 0;

            var dbFretboardPalette = fretboardPalette.ToDB();
            dbFretboardPalette.Order = nextOrderID;

            await _databaseService.Connection.InsertAsync(dbFretboardPalette);

            // The Id assigned on insert is copied back to the caller's object.
            fretboardPalette.Id = dbFretboardPalette.Id;
            
            ClearCache();
        }

        public async Task UpdateFretboardPalette(Models.FretboardPalette fretboardPalette)
        {
            await _databaseService.Connection.UpdateAsync(fretboardPalette.ToDB());

            ClearCache();
        }

        public void ClearCache() => _fretboardPalettesCache = null;

        public async Task LoadIntoCacheIfNeeded()
        {
            if (_fretboardPalettesCache == null)
            {
                _fretboardPalettesCache = await _databaseService.Connection.Table<Models.Database.FretboardPalette>().ToListAsync();
            }
        }

        public async Task SeedAndMigrate()
        {
            // Reads straight from the database rather than the cache, so the replacement works on
            // the current rows.
            var dbFretboardPalettes = await _databaseService.Connection.Table<Models.Database.FretboardPalette>().ToListAsync();
            var systemFretboardPalettes = dbFretboardPalettes.Where(x => x.IsSystem).ToList();
            // Captured before deletion. It stays null when the selected palette is a custom one,
            // and then the setting is left untouched.
            var selectedSystemFretboardPalette = systemFretboardPalettes.FirstOrDefault(x => x.Id == _settingsService.SelectedFretboardPaletteId);
            var dbSystemFretboardPalettes = _seedDataService.FretboardPalettes.Select(x => x.ToDB()).ToList();

            var order = 0;
            // Seed palettes are numbered 0, 1, 2 and so on, in seed-data order.
            dbSystemFretboardPalettes.ForEach(x => x.Order = order++);

            // Deleting the old system rows and inserting the seeds in one transaction means a
            // failure keeps the previous system palettes rather than leaving none.
            await _databaseService.Connection.RunInTransactionAsync((connection) =>
            {
                systemFretboardPalettes.ForEach(x => connection.Delete(x));

                connection.InsertAll(dbSystemFretboardPalettes, true);
            });

            if (selectedSystemFretboardPalette != null)
            {
                // Inserted rows get new Ids, so the selection is matched by system name. For
                // example, a selected palette with Id 3 whose name comes back among the seeds as
                // Id 12 becomes 12; if no seed has that name, the setting becomes 0.
                _settingsService.SelectedFretboardPaletteId = dbSystemFretboardPalettes.FirstOrDefault(x => x.SystemName == selectedSystemFretboardPalette.SystemName)?.Id ?? 0;
            }

            _settingsService.FretboardPalettesMigrated = true;
        }
    }
}
