/*
 * Reads and writes saved focus selections in SQLite, with a lazily loaded cache of the whole
 * table, and migrates their stored keys to a new note offset form. GetAll fills the cache. Get
 * reads from the cache only when it is already loaded; otherwise it queries by Id without filling
 * it. Each write clears the cache. Migrate converts each row at most once and then sets a settings
 * flag.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.Services
{
    class FocusSelectionService : IFocusSelectionService
    {
        public Version LastChangeToMigrateVersion { get; } = new Version("1.0.0");

        private readonly IDatabaseService _databaseService;
        private readonly ISettingsService _settingsService;

        private IEnumerable<Models.Database.FocusSelection> _focusSelectionCache;

        public FocusSelectionService(IDatabaseService databaseService, ISettingsService settingsService)
        {
            _databaseService = databaseService;
            _settingsService = settingsService;
        }

        public async Task<int> Add(Models.FocusSelection focusSelection)
        {
            var dbModel = focusSelection.ToDB();
            await _databaseService.Connection.InsertAsync(dbModel);

            ClearCache();

            return dbModel.Id;
        }

        public async Task Delete(int id)
        {
            await _databaseService.Connection.DeleteAsync<Models.Database.FocusSelection>(id);

            ClearCache();
        }

        public async Task<Models.FocusSelection> Get(int id)
        {
            if (_focusSelectionCache != null)
            {
                // With the cache loaded, an Id that is not in it gives null without a database
                // lookup.
                return _focusSelectionCache.FirstOrDefault(x => x.Id == id)?.ToDomain();
            }
            else
            {
                return (await _databaseService.Connection.FindAsync<Models.Database.FocusSelection>(id))?.ToDomain();
            }
        }

        public async Task<IEnumerable<Models.FocusSelection>> GetAll()
        {
            if (_focusSelectionCache != null)
            {
                return _focusSelectionCache.Select(x => x.ToDomain()).ToList();
            }
            else
            {
                _focusSelectionCache = await _databaseService.Connection.Table<Models.Database.FocusSelection>().ToListAsync();
                return _focusSelectionCache.Select(x => x.ToDomain()).ToList();
            }
        }

        public async Task Update(Models.FocusSelection focusSelection)
        {
            await _databaseService.Connection.UpdateAsync(focusSelection.ToDB());

            ClearCache();
        }

        public void ClearCache() => _focusSelectionCache = null;

        public async Task Migrate()
        {
            await _databaseService.Connection.RunInTransactionAsync((connection) =>
            {
                // All rows are loaded and filtered in memory. The IsKeyMigrated flag keeps rows
                // that are already converted from being converted again if Migrate runs a second
                // time.
                var dbFocusSelections = connection.Table<Models.Database.FocusSelection>().ToList().Where(x => x.IsKeyMigrated == false).ToList();

                foreach (var dbFocusSelection in dbFocusSelections)
                {
                    // The new key and the flag are written in the same Update inside the
                    // transaction. If it fails, every row rolls back and the settings flag below
                    // is never set.
                    dbFocusSelection.Key = dbFocusSelection.Key.OldNoteOffsetToNewNoteOffset();
                    dbFocusSelection.IsKeyMigrated = true;

                    connection.Update(dbFocusSelection);
                }
            });

            _settingsService.FocusSelectionMigrated = true;
        }
    }
}
