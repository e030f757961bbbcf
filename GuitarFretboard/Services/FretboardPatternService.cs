using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using SQLite;

namespace GuitarFretboard.Services
{
    internal class FretboardPatternService : IFretboardPatternService
    {
        private readonly IDatabaseService _databaseService;
        private readonly ISeedDataService _seedDataService;
        private readonly ISettingsService _settingsService;
        private readonly ITelemetryService _telemetryService;

        /// <summary>
        /// Rows captured by PreSeedAndMigrate for SeedAndMigrate to match against the reseeded
        /// rows; each stays null when its setting was zero, named a non-system row, or capture
        /// failed.
        /// </summary>
        private Models.Database.Scale selectedScale;
        private Models.Database.Tuning selectedTuning;
        private Models.Database.FretboardPatternGroup scopedPatternGroup;
        private Models.Database.FretboardPattern selectedFretboardPattern;
        private Models.Database.FretboardPattern lastSelectedFretboardPattern;

        public FretboardPatternService(IDatabaseService databaseService, ISeedDataService seedDataService, ISettingsService settingsService, ITelemetryService telemetryService)
        {
            _databaseService = databaseService;
            _seedDataService = seedDataService;
            _settingsService = settingsService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// SQLite-net assigns the autoincrement key to the database row on insert, so it is copied
        /// back to let the caller update or delete this group later.
        /// </summary>
        public async Task AddGroup(FretboardPatternGroup group)
        {
            var dbGroup = group.ToDB();
            await _databaseService.Connection.InsertAsync(dbGroup);
            group.Id = dbGroup.Id;
        }

        public async Task UpdateGroup(FretboardPatternGroup group)
        {
            await _databaseService.Connection.UpdateAsync(group.ToDB());
        }

        /// <summary>
        /// Removes only the group row by primary key; the DeleteGroupsWithPatterns methods delete
        /// the group's patterns before calling this.
        /// </summary>
        public async Task DeleteGroup(int id)
        {
            await _databaseService.Connection.DeleteAsync<Models.Database.FretboardPatternGroup>(id);
        }

        public async Task AddPattern(FretboardPattern pattern)
        {
            var dbPattern = pattern.ToDB();
            await _databaseService.Connection.InsertAsync(dbPattern);
            pattern.Id = dbPattern.Id;
        }

        public async Task UpdatePattern(FretboardPattern pattern)
        {
            await _databaseService.Connection.UpdateAsync(pattern.ToDB());
        }

        public async Task DeletePattern(int id)
        {
            await _databaseService.Connection.DeleteAsync<Models.Database.FretboardPattern>(id);
        }

        /// <summary>
        /// Runs one query for the groups of this tuning and scale pair, then one query per group
        /// for its patterns; an unknown pair gives an empty list.
        /// </summary>
        public async Task<IEnumerable<FretboardPatternGroup>> GetGroups(int tuningId, int scaleId)
        {
            var groups = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                .Where(x => x.TuningId == tuningId && x.ScaleId == scaleId)
                .ToListAsync();

            // Sorting by Order happens in memory after conversion, for groups here and for each
            // group's patterns below.
            var domainGroups = groups
            .Select(x =>
            {
                return x.ToDomain();
            })
            .OrderBy(x => x.Order)
            .ToList();

            foreach (var group in domainGroups)
            {
                var patterns = await _databaseService.Connection.Table<Models.Database.FretboardPattern>()
                    .Where(x => x.GroupId == group.Id)
                    .ToListAsync();

                group.Patterns = patterns.Select(x =>
                {
                    return x.ToDomain();
                })
                .OrderBy(x => x.Order)
                .ToList();
            }

            return domainGroups;
        }

        /// <summary>
        /// Removes every group with this scale id, system or user and under any tuning, deleting
        /// each group's patterns before the group itself. Each delete is a separate statement with
        /// no surrounding transaction.
        /// </summary>
        public async Task DeleteGroupsWithPatternsForScale(int scaleId)
        {
            var groups = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                 .Where(x => x.ScaleId == scaleId)
                 .ToListAsync();

            foreach (var group in groups)
            {
                var patterns = await _databaseService.Connection.Table<Models.Database.FretboardPattern>()
                    .Where(x => x.GroupId == group.Id)
                    .ToListAsync();

                foreach (var pattern in patterns)
                {
                    await DeletePattern(pattern.Id);
                }

                await DeleteGroup(group.Id);
            }
        }
        /// <summary>
        /// Same as the scale variant, but selects groups by tuning id under any scale.
        /// </summary>
        public async Task DeleteGroupsWithPatternsForTuning(int tuningId)
        {
            var groups = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                .Where(x => x.TuningId == tuningId)
                .ToListAsync();

            foreach (var group in groups)
            {
                var patterns = await _databaseService.Connection.Table<Models.Database.FretboardPattern>()
                    .Where(x => x.GroupId == group.Id)
                    .ToListAsync();

                foreach (var pattern in patterns)
                {
                    await DeletePattern(pattern.Id);
                }

                await DeleteGroup(group.Id);
            }
        }

        /// <summary>
        /// Checks group rows, not pattern rows, so a single group with this scale id gives true
        /// even if it holds no patterns.
        /// </summary>
        public async Task<bool> AnyPatternsForScale(int scaleId)
        {
            return await _databaseService.Connection.FindAsync<Models.Database.FretboardPatternGroup>(x => x.ScaleId == scaleId) != null;
        }

        public async Task<bool> AnyPatternsForTuning(int tuningId)
        {
            return await _databaseService.Connection.FindAsync<Models.Database.FretboardPatternGroup>(x => x.TuningId == tuningId) != null;
        }

        /// <summary>
        /// Checks the three saved ids in a fixed order: scoped group, selected pattern,
        /// last-selected pattern. The first one that resolves sets selectedScale and
        /// selectedTuning; later ones reuse them and load their own group only while none is set.
        /// Only IsSystem rows are captured, since user rows keep their ids through reseeding and
        /// their settings are left as they are.
        /// </summary>
        public async Task PreSeedAndMigrate()
        {
            Models.Database.FretboardPatternGroup selectedPatternGroup = null;

            if (_settingsService.ScopedPatternGroupId != 0)
            {
                scopedPatternGroup = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                .FirstOrDefaultAsync(x => x.Id == _settingsService.ScopedPatternGroupId && x.IsSystem == true);

                if (scopedPatternGroup != null)
                {
                    selectedPatternGroup = scopedPatternGroup;

                    // FirstAsync throws InvalidOperationException when no row matches; cleanup
                    // then clears all captured state and returns, skipping the later checks.
                    try
                    {
                        selectedScale = await _databaseService.Connection.Table<Models.Database.Scale>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.ScaleId);

                        selectedTuning = await _databaseService.Connection.Table<Models.Database.Tuning>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.TuningId);
                    }
                    catch (InvalidOperationException)
                    {
                        _telemetryService.TrackError(new Exception("scopedPatternGroup doesn't have scale or tuning in the db"));
                        CleanupAfterFailedPreSeedAndMigrate();
                        return;
                    }

                    // Zeroed so the setting never keeps a system id that SeedAndMigrate deletes;
                    // it is written again only if a match is found.
                    _settingsService.ScopedPatternGroupId = 0;
                }
            }

            if (_settingsService.SelectedFretboardPatternId != 0)
            {
                selectedFretboardPattern = await _databaseService.Connection.Table<Models.Database.FretboardPattern>()
                .FirstOrDefaultAsync(x => x.Id == _settingsService.SelectedFretboardPatternId && x.IsSystem == true);

                if (selectedFretboardPattern != null)
                {
                    // When the scoped group already set the scale and tuning, this pattern is
                    // still captured but later matched against them. For example, with the scoped
                    // group in scale A and this pattern's group in scale B, SeedAndMigrate can
                    // only re-match it inside a seeded group of scale A.
                    if (selectedPatternGroup == null)
                    {
                        selectedPatternGroup = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                                .FirstAsync(x => x.Id == selectedFretboardPattern.GroupId);

                        try
                        {
                            selectedScale = await _databaseService.Connection.Table<Models.Database.Scale>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.ScaleId);

                            selectedTuning = await _databaseService.Connection.Table<Models.Database.Tuning>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.TuningId);
                        }
                        catch (InvalidOperationException)
                        {
                            _telemetryService.TrackError(new Exception("selectedFretboardPattern group doesn't have scale or tuning in the db"));
                            CleanupAfterFailedPreSeedAndMigrate();
                            return;
                        }
                    }

                    _settingsService.SelectedFretboardPatternId = 0;
                    // The location offset belongs to the old pattern, so it is reset together with
                    // the id.
                    _settingsService.SelectedFretboardPatternLocationOffsetIndex = 0;
                }
            }

            if (_settingsService.LastSelectedFretboardPatternId != 0)
            {
                lastSelectedFretboardPattern = await _databaseService.Connection.Table<Models.Database.FretboardPattern>()
                .FirstOrDefaultAsync(x => x.Id == _settingsService.LastSelectedFretboardPatternId && x.IsSystem == true);

                if (lastSelectedFretboardPattern != null)
                {
                    if (selectedPatternGroup == null)
                    {
                        selectedPatternGroup = await _databaseService.Connection.Table<Models.Database.FretboardPatternGroup>()
                                .FirstAsync(x => x.Id == lastSelectedFretboardPattern.GroupId);

                        try
                        {
                            selectedScale = await _databaseService.Connection.Table<Models.Database.Scale>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.ScaleId);

                            selectedTuning = await _databaseService.Connection.Table<Models.Database.Tuning>()
                            .FirstAsync(x => x.Id == selectedPatternGroup.TuningId);
                        }
                        catch (InvalidOperationException)
                        {
                            _telemetryService.TrackError(new Exception("lastSelectedFretboardPattern group doesn't have scale or tuning in the db"));
                            CleanupAfterFailedPreSeedAndMigrate();
                            return;
                        }
                    }

                    _settingsService.LastSelectedFretboardPatternId = 0;
                    _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
                }
            }
        }

        /// <summary>
        /// Runs after PreSeedAndMigrate. Inside one transaction it migrates user pattern keys,
        /// gives seed groups their scale, tuning and order, renumbers user groups to follow them,
        /// deletes all system rows and inserts the seed, recording new ids for captured rows.
        /// SQLite-net rolls the transaction back if the action throws. Settings are written only
        /// after the transaction returns.
        /// </summary>
        public async Task SeedAndMigrate()
        {
            int? migratedScopedPatternGroupId = null;
            int? migratedSelectedFretboardPatternId = null;
            int? migratedLastSelectedFretboardPatternId = null;

            var groups = _seedDataService.FretboardPatternGroups;
            // Each bucket holds the seed groups for one scale and tuning system-name pair.
            var groupsGrouped = groups.GroupBy(x => x.ScaleSystemName + x.TuningSystemName);

            // Cached across buckets and reloaded only when the system name changes; First throws
            // when no row has that name.
            Models.Database.Tuning groupTuning = null;
            Models.Database.Scale groupScale = null;

            await _databaseService.Connection.RunInTransactionAsync(connection =>
            {
                MigratePatternsKey(connection);

                foreach (var grouped in groupsGrouped)
                {
                    var tuningSystemName = grouped.First().TuningSystemName;
                    var scaleSystemName = grouped.First().ScaleSystemName;

                    if (groupTuning == null || groupTuning.SystemName != tuningSystemName)
                    {
                        groupTuning = connection.Table<Models.Database.Tuning>().First(x => x.SystemName == tuningSystemName);
                    }

                    if (groupScale == null || groupScale.SystemName != scaleSystemName)
                    {
                        groupScale = connection.Table<Models.Database.Scale>().First(x => x.SystemName == scaleSystemName);
                    }

                    // Worked example: three seed groups for a pair get Order 0, 1, 2, and two
                    // existing user groups for the same pair get 3 and 4, so user groups always
                    // follow system ones.
                    int order = 0;
                    grouped.ForEach(x =>
                    {
                        x.ScaleId = groupScale.Id;
                        x.TuningId = groupTuning.Id;
                        x.Order = order++;
                    });

                    // Adjust other existing user groups order
                    connection.Table<Models.Database.FretboardPatternGroup>()
                        .Where(x => x.ScaleId == groupScale.Id && x.TuningId == groupTuning.Id && x.IsSystem == false)
                        .ForEach(x =>
                        {
                            x.Order = order++;
                            connection.Update(x);
                        });
                }

                // Both lists are read fully before deleting, and cover every system row, including
                // rows whose seed entry no longer exists.
                var deleteGroups = connection.Table<Models.Database.FretboardPatternGroup>().Where(x => x.IsSystem == true).ToList();
                var deletePatterns = connection.Table<Models.Database.FretboardPattern>().Where(x => x.IsSystem == true).ToList();

                deleteGroups.ForEach(x => connection.Delete(x));
                deletePatterns.ForEach(x => connection.Delete(x));

                foreach (var group in groups)
                {
                    var dbGroup = group.ToDB();

                    // The insert sets dbGroup.Id, which becomes the GroupId of this group's
                    // patterns.
                    connection.Insert(dbGroup);

                    // A system name alone is not enough to match, because the same name can recur
                    // under other scales and tunings; the group's scale and tuning system names
                    // must also equal the captured ones.
                    if (scopedPatternGroup != null
                        && scopedPatternGroup.SystemName == dbGroup.SystemName
                        && selectedScale.SystemName == group.ScaleSystemName
                        && selectedTuning.SystemName == group.TuningSystemName
                        )
                    {
                        migratedScopedPatternGroupId = dbGroup.Id;
                    }

                    // Patterns are numbered from 0 in seed order within each group.
                    var orderPatterns = 0;
                    foreach (var pattern in group.PatternsToSeed)
                    {
                        pattern.GroupId = dbGroup.Id;
                        pattern.Order = orderPatterns;

                        orderPatterns++;
                        // Seed patterns are inserted as they are, without conversion, and the
                        // insert assigns pattern.Id used for matching below.
                        connection.Insert(pattern);

                        if (selectedFretboardPattern != null
                        && selectedFretboardPattern.SystemName == pattern.SystemName
                        && selectedScale.SystemName == group.ScaleSystemName
                        && selectedTuning.SystemName == group.TuningSystemName
                        )
                        {
                            migratedSelectedFretboardPatternId = pattern.Id;
                        }

                        if (lastSelectedFretboardPattern != null
                        && lastSelectedFretboardPattern.SystemName == pattern.SystemName
                        && selectedScale.SystemName == group.ScaleSystemName
                        && selectedTuning.SystemName == group.TuningSystemName
                        )
                        {
                            migratedLastSelectedFretboardPatternId = pattern.Id;
                        }
                    }
                }
            });

            // A setting is overwritten only when a match was found; otherwise the zero written by
            // PreSeedAndMigrate remains.
            if (migratedScopedPatternGroupId != null)
            {
                _settingsService.ScopedPatternGroupId = (int)migratedScopedPatternGroupId;
            }
            if (migratedSelectedFretboardPatternId != null)
            {
                _settingsService.SelectedFretboardPatternId = (int)migratedSelectedFretboardPatternId;
            }
            if (migratedLastSelectedFretboardPatternId != null)
            {
                _settingsService.LastSelectedFretboardPatternId = (int)migratedLastSelectedFretboardPatternId;
            }

            // Set even when no saved selection was matched.
            _settingsService.FretboardPatternsMigrated = true;
        }

        /// <summary>
        /// Nulling the fields makes SeedAndMigrate match nothing, and all five settings, including
        /// both location offsets, are zeroed.
        /// </summary>
        private void CleanupAfterFailedPreSeedAndMigrate()
        {
            selectedScale = null;
            selectedTuning = null;
            scopedPatternGroup = null;
            selectedFretboardPattern = null;
            lastSelectedFretboardPattern = null;

            _settingsService.ScopedPatternGroupId = 0;
            _settingsService.SelectedFretboardPatternId = 0;
            _settingsService.SelectedFretboardPatternLocationOffsetIndex = 0;
            _settingsService.LastSelectedFretboardPatternId = 0;
            _settingsService.LastSelectedFretboardPatternLocationOffsetIndex = 0;
        }
        /// <summary>
        /// Converts the Key of user patterns not yet flagged and sets IsKeyMigrated, so a later run
        /// never converts a key twice. System patterns are skipped because they are deleted and
        /// reseeded.
        /// </summary>
        private void MigratePatternsKey(SQLiteConnection connection)
        {
            var patterns = connection.Table<Models.Database.FretboardPattern>().Where(x => x.IsSystem == false).ToList();
            var patternsToMigrate = patterns.Where(x => x.IsKeyMigrated == false);

            foreach (var pattern in patternsToMigrate)
            {
                pattern.Key = pattern.Key.OldNoteOffsetToNewNoteOffset();
                pattern.IsKeyMigrated = true;

                connection.Update(pattern);
            }
        }
    }
}
