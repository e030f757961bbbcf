/*
 * Reads tuning categories and tunings from SQLite into two lazily filled caches, and converts
 * those rows to domain models on request. Every write clears both caches so the next read reloads
 * from the database. When a row's stored notes cannot be converted (NotSupportedException), the
 * affected rows are re-encoded and reloaded before trying again. SeedAndMigrate runs in a single
 * transaction. It converts custom tunings' notes, replaces all system categories and tunings with
 * seed data, and repoints the selected tuning and custom pattern groups to the new rows by
 * SystemName. It also makes sure a CUSTOM category exists.
 */
using GuitarFretboard.Extensions;
using Models = GuitarFretboard.Models;
using Database = GuitarFretboard.Models.Database;
using SQLite;
using System.Linq.Expressions;
using GuitarFretboard.Models;
namespace GuitarFretboard.Services
{
    internal class TuningService : ITuningService
    {
        private readonly IDatabaseService _databaseService;
        private readonly ISeedDataService _seedDataService;
        private readonly ISettingsService _settingsService;
        private readonly ITelemetryService _telemetryService;

        /// <summary>
        /// Null means not loaded yet; ClearCache sets both back to null, and the
        /// LoadXIntoCacheIfNeeded methods fill them.
        /// </summary>
        private IEnumerable<Database.TuningCategory> _tuningCategoriesCache;
        private IEnumerable<Database.Tuning> _tuningsCache;

        public TuningService(IDatabaseService databaseService, ISeedDataService seedDataService, ISettingsService settingsService, ITelemetryService telemetryService)
        {
            _databaseService = databaseService;
            _seedDataService = seedDataService;
            _settingsService = settingsService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// Both caches are loaded, then each category gets its tunings matched by CategoryId and
        /// sorted by Order. Tunings whose CategoryId matches no cached category are left out. The
        /// inner and outer ToList force every conversion to run inside the try, so a
        /// NotSupportedException is caught here rather than when the caller enumerates.
        /// </summary>
        public async Task<IEnumerable<Models.TuningCategory>> GetTuningCategoriesWithScales()
        {
            await LoadTuningCategoriesIntoCacheIfNeeded();
            await LoadTuningsIntoCacheIfNeeded();

            try
            {
                return _tuningCategoriesCache.Select(x => x.ToDomain(_tuningsCache
                    .Where(s => s.CategoryId == x.Id)
                    .Select(s => s.ToDomain())
                    .OrderBy(s => s.Order)
                    .ToList())).ToList();
            } catch(NotSupportedException e)
            {
                // All cached tunings are passed for re-encoding. The tunings cache is then dropped
                // so the reload reads the updated rows. The retry below is not guarded, so a
                // second failure reaches the caller.
                await MigrateTunings(_tuningsCache);
                _tuningsCache = null;
                await LoadTuningsIntoCacheIfNeeded();
                return _tuningCategoriesCache.Select(x => x.ToDomain(_tuningsCache
                    .Where(s => s.CategoryId == x.Id)
                    .Select(s => s.ToDomain())
                    .OrderBy(s => s.Order)
                    .ToList())).ToList();
            }
        }

        /// <summary>
        /// Looks in the cache first. If the cache is not loaded, the id is absent, or conversion
        /// fails, it falls through to a database read by primary key, which yields null when no row
        /// exists.
        /// </summary>
        public async Task<Models.Tuning> GetTuning(int id)
        {
            if (_tuningsCache != null)
            {
                var tuning = _tuningsCache.FirstOrDefault(x => x.Id == id);
                if (tuning != null)
                {
                    try
                    {
                        return tuning.ToDomain();
                    } catch (NotSupportedException e)
                    {
                        // After this row is re-encoded in the database, the database read at the
                        // end returns the updated row instead of the stale cached one.
                        await MigrateTunings([tuning]);
                        _tuningsCache = null;
                    }
                }
            }
            return (await _databaseService.Connection.FindAsync<Database.Tuning>(id))?.ToDomain();
        }

        /// <summary>
        /// Same flow as GetTuning, but matches on SystemName; the database query returns the first
        /// matching row or null.
        /// </summary>
        public async Task<Models.Tuning> GetTuningBySystemName(string systemName)
        {
            if (_tuningsCache != null)
            {
                var tuning = _tuningsCache.FirstOrDefault(x => x.SystemName == systemName);
                if (tuning != null)
                {
                    try
                    {
                        return tuning.ToDomain();
                    } catch (NotSupportedException e)
                    {
                        await MigrateTunings([tuning]);
                        _tuningsCache = null;
                    }
                }
            }
            return (await _databaseService.Connection.FindAsync<Database.Tuning>(x => x.SystemName == systemName))?.ToDomain();
        }

        public void ClearCache()
        {
            _tuningCategoriesCache = null;
            _tuningsCache = null;
        }

        /// <summary>
        /// The caches are cleared after the delete so a deleted tuning is not served from memory.
        /// </summary>
        public async Task DeleteTuning(int id)
        {
            await _databaseService.Connection.DeleteAsync<Database.Tuning>(id);
            ClearCache();
        }

        /// <summary>
        /// Calls GetTuningCategoriesWithScales only to fill both caches, running the note migration
        /// first if needed. The CUSTOM category must exist (SeedAndMigrate inserts it), or
        /// customTuningCategory is null and the next line throws.
        /// </summary>
        public async Task AddTuningIntoCustomCategory(Models.Tuning tuning)
        {
            await GetTuningCategoriesWithScales();
            var customTuningCategory = _tuningCategoriesCache.FirstOrDefault(x => x.SystemName == "CUSTOM");

            var tuningWithTheSameCategory = _tuningsCache.Where(x => x.CategoryId == customTuningCategory.Id).ToList();
            // The new tuning goes after the highest Order in the custom category, e.g. existing
            // orders 0, 1, 4 give 5. An empty category gives 0.
            var maxOrderValue = tuningWithTheSameCategory.Any() ? tuningWithTheSameCategory.Max(x => x.Order) + 1 : 0;
            var dbTuning = tuning.ToDB();
            dbTuning.Order = maxOrderValue;
            dbTuning.CategoryId = customTuningCategory.Id;

            await _databaseService.Connection.InsertAsync(dbTuning);
            // The insert assigns the new row's Id to dbTuning, and it is copied back so the
            // caller's domain object refers to the stored row.
            tuning.Id = dbTuning.Id;
            ClearCache();
        }

        public async Task UpdateTuning(Models.Tuning tuning)
        {
            // The row to overwrite is chosen by the Id on the mapped object, so tuning.Id must
            // already belong to a stored row.
            var tuningToUpdate = tuning.ToDB();
            await _databaseService.Connection.UpdateAsync(tuningToUpdate);
            ClearCache();
        }

        public async Task LoadTuningsIntoCacheIfNeeded()
        {
            if (_tuningsCache == null)
            {
                _tuningsCache = await _databaseService.Connection.Table<Database.Tuning>().ToListAsync();
            }
        }
        public async Task LoadTuningCategoriesIntoCacheIfNeeded()
        {
            if (_tuningCategoriesCache == null)
            {
                _tuningCategoriesCache = await _databaseService.Connection.Table<Database.TuningCategory>().ToListAsync();
            }
        }

        /// <summary>
        /// The settings changes made inside the transaction lambda are applied directly, while the
        /// new selected id is only captured there and written after the transaction finishes.
        /// </summary>
        public async Task SeedAndMigrate()
        {
            int? migratedSelectedSystemTuningId = null;

            await _databaseService.Connection.RunInTransactionAsync(connection =>
            {
                var tuningCategories = connection.Table<Database.TuningCategory>().ToList();
                var systemTuningCategories = tuningCategories.Where(x => x.IsSystem).ToList();
                var customTuningCategories = tuningCategories.Where(x => !x.IsSystem).ToList();

                var tunings = connection.Table<Database.Tuning>().ToList();

                // Only tunings in non-system categories that are not yet flagged as migrated are
                // re-encoded, so running this again skips rows already converted.
                var tuningsToMigrate = tunings
                    .Where(x => customTuningCategories.Any(c => c.Id == x.CategoryId) && !x.IsNotesMigrated)
                    .ToList();

                MigrateCustomTuningsNotes(connection, tuningsToMigrate);

                var systemTunings = tunings
                    .Where(x => systemTuningCategories.Any(c => c.Id == x.CategoryId))
                    .ToList();
                // The selected tuning is found among the system rows that are about to be deleted.
                // If it is there, the selection falls back to 0 and the trainer range to strings
                // 1–6, unless a seed tuning with the same SystemName is found below.
                var selectedSystemTuning = systemTunings.FirstOrDefault(x => x.Id == _settingsService.SelectedTuningId);

                if (selectedSystemTuning != null)
                {
                    _settingsService.SelectedTuningId = 0;
                    _settingsService.TrainerStartString = 1;
                    _settingsService.TrainerEndString = 6;
                }

                // Old system rows are deleted and the seed data is inserted again with new ids,
                // which is why references to them are remapped afterwards.
                systemTunings.ForEach(x => connection.Delete(x));
                systemTuningCategories.ForEach(x => connection.Delete(x));

                var categoriesTunings = new List<List<Database.Tuning>>();

                _seedDataService.TuningCategories.ForEach(category =>
                {
                    var dbCategory = category.ToDB();
                    connection.Insert(dbCategory);
                    var order = 0;
                    // order++ runs while ToList enumerates, so tunings are numbered in seed order:
                    // a category with three tunings gets 0, 1, 2.
                    var migratedCategoryTunings = category.Tunings.Select(x =>
                    {
                        var tuning = x.ToDB();
                        tuning.CategoryId = dbCategory.Id;
                        tuning.Order = order++;
                        return tuning;
                    }).ToList();

                    categoriesTunings.Add(migratedCategoryTunings);

                    // Inserting fills each tuning's Id, which the selected-tuning match and the
                    // pattern-group remap below rely on.
                    connection.InsertAll(migratedCategoryTunings);

                    if (selectedSystemTuning != null)
                    {
                        var foundTuning = migratedCategoryTunings.FirstOrDefault(x => x.SystemName == selectedSystemTuning.SystemName);
                        if (foundTuning != null)
                        {
                            migratedSelectedSystemTuningId = foundTuning.Id;
                            _settingsService.TrainerStartString = 1;
                            // The trainer range is set to span every string of the new tuning,
                            // e.g. a tuning with seven string notes gives strings 1 to 7.
                            _settingsService.TrainerEndString = foundTuning.StringNotes.DeserializeNotesWithEnharmonicsAndOctave().Count();
                        }
                    }
                });

                // The check uses the category list read before the deletes, so CUSTOM is added
                // only when no category with that SystemName existed, and repeated runs do not
                // duplicate it.
                if (!tuningCategories.Any(x => x.SystemName == "CUSTOM"))
                {
                    connection.Insert(new Database.TuningCategory
                    {
                        Name = "Custom",
                        SystemName = "CUSTOM"
                    });
                }

                // Runs last, after every new system tuning has been inserted and has its Id.
                UpdateSystemTuningIdsForPatternGroups(connection, systemTunings, categoriesTunings);
            });

            // Stays null when the selected tuning was custom or had no seed counterpart, in which
            // case the earlier setting is kept.
            if (migratedSelectedSystemTuningId != null)
            {
                _settingsService.SelectedTuningId = (int)migratedSelectedSystemTuningId;
            }
            _settingsService.TuningsMigrated = true;
        }

        /// <summary>
        /// Parses each row's JSON list of old note offsets, re-encodes it with the new note and
        /// enharmonic form, sets the migrated flag and updates the row on the transaction's
        /// connection.
        /// </summary>
        private void MigrateCustomTuningsNotes(SQLiteConnection connection, IEnumerable<Database.Tuning> tuningsToMigrate)
        {
            foreach (var tuning in tuningsToMigrate)
            {
                var noteInfos = tuning.StringNotes.FromJson<IEnumerable<Models.NoteOffsetWithOctave>>();
                tuning.StringNotes = noteInfos.Select(NoteInfoToNoteWithEnharmonicAndOctave).Serialize();
                tuning.IsNotesMigrated = true;
                connection.Update(tuning);
            }
        }

        /// <summary>
        /// First reports the failure to telemetry (the tuning's fields when there is one tuning, a
        /// generic message otherwise). It then re-encodes rows that are unflagged or whose
        /// StringNotes still begin with "[" as the JSON array the old format is parsed from. Other
        /// rows are left as they are.
        /// </summary>
        private async Task MigrateTunings(IEnumerable<Database.Tuning> tunings)
        {
            if (tunings.Count() == 1)
            {
                var tuning = tunings.First();
                _telemetryService.TrackError(new System.Exception("No such note was being fixed", new System.Exception($"Tuning: n {tuning.Name} sn {tuning.SystemName} nm {tuning.IsNotesMigrated} strn {tuning.StringNotes}")));
            } else
            {
                _telemetryService.TrackError(new System.Exception($"No such note was being fixed for array of tunings"));
            }
            foreach (var tuning in tunings)
            {
                if (!tuning.IsNotesMigrated || (tuning.StringNotes != null && tuning.StringNotes.StartsWith("[")))
                {
                    var noteInfos = tuning.StringNotes.FromJson<IEnumerable<Models.NoteOffsetWithOctave>>();
                    tuning.StringNotes = noteInfos.Select(NoteInfoToNoteWithEnharmonicAndOctave).Serialize();
                    tuning.IsNotesMigrated = true;
                    await _databaseService.Connection.UpdateAsync(tuning);
                }
            }
        }

        /// <summary>
        /// Only non-system pattern groups that point at a deleted system tuning are handled; groups
        /// on custom tunings are left alone.
        /// </summary>
        private void UpdateSystemTuningIdsForPatternGroups(SQLiteConnection connection, List<Database.Tuning> oldSystemTunings, List<List<Database.Tuning>> newSystemTuningsCategories)
        {
            var customPatternGroups = connection.Table<Database.FretboardPatternGroup>().Where(x => !x.IsSystem).ToList();
            foreach (var customPatternGroup in customPatternGroups)
            {
                var tuning = oldSystemTunings.FirstOrDefault(x => x.Id == customPatternGroup.TuningId);
                if (tuning != null)
                {
                    //new system tuning version
                    Database.Tuning newTuning = null;
                    // Takes the first new tuning whose SystemName matches, searching categories in
                    // seed order.
                    foreach (var category in newSystemTuningsCategories)
                    {
                        foreach (var t in category)
                        {
                            if (t.SystemName == tuning.SystemName)
                            {
                                newTuning = t;
                                break;
                            }
                        }
                        if (newTuning != null)
                        {
                            break;
                        }
                    }
                    if (newTuning != null)
                    {
                        customPatternGroup.TuningId = newTuning.Id;
                        connection.Update(customPatternGroup);
                    }
                    else
                    {
                        // The group's patterns are deleted before the group itself, so no pattern
                        // is left with a GroupId that no longer exists.
                        connection.Table<Database.FretboardPattern>().Where(x => x.GroupId == customPatternGroup.Id).ForEach(x=> connection.Delete(x));
                        connection.Delete(customPatternGroup);
                    }
                }
            }
        }

        /// <summary>
        /// The old offset is converted with OldNoteOffsetToNewNoteOffset and then split into its
        /// pure note and its enharmonic; the octave is copied unchanged.
        /// </summary>
        private Models.NoteWithEnharmonicAndOctave NoteInfoToNoteWithEnharmonicAndOctave(Models.NoteOffsetWithOctave noteInfo)
        {
            return new Models.NoteWithEnharmonicAndOctave
            {
                Note = noteInfo.Note.OldNoteOffsetToNewNoteOffset().ToPureNote(),
                Enharmonic = noteInfo.Note.OldNoteOffsetToNewNoteOffset().ToEnharmonic(),
                Octave = noteInfo.Octave,
            };
        }
    }
}
