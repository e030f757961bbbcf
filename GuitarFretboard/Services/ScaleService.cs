using System.Text.RegularExpressions;
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;
using ScaleCategory = GuitarFretboard.Models.ScaleCategory;
using DbScaleCategory = GuitarFretboard.Models.Database.ScaleCategory;
using FavoriteScale = GuitarFretboard.Models.Database.FavoriteScale;
using Scale = GuitarFretboard.Models.Database.Scale;
using FretboardPatternGroup = GuitarFretboard.Models.Database.FretboardPatternGroup;
using FretboardPattern = GuitarFretboard.Models.Database.FretboardPattern;

namespace GuitarFretboard.Services
{
    internal class ScaleService : IScaleService
    {
        /// <summary>
        /// Format pattern whose placeholder takes a serialized value. The match succeeds only when
        /// that value stands as a whole space-delimited token at the start, at the end or between
        /// spaces, so it cannot match inside a longer token. Callers apply it to stored strings
        /// such as IntervalOffsets and Intervals.
        /// </summary>
        private const string SubstringAtStartEndOrBetwenSpacesRegex = @"(^|\s){0}($|\s)";

        private readonly IDatabaseService _databaseService;
        private readonly ISeedDataService _seedDataService;
        private readonly ISettingsService _settingsService;
        private readonly IFavoriteScaleService _favoriteScaleService;
        private readonly ITelemetryService _telemetryService;

        /// <summary>
        /// Lazily loaded copies of the whole category and scale tables, where null means load on
        /// next use. Writes set them back to null through ClearCache rather than patching them.
        /// </summary>
        private IEnumerable<DbScaleCategory>? _scaleCategoriesCache;
        private IEnumerable<Scale>? _scalesCache;
        /// <summary>
        /// Result of the last GetScaleDegreesInfo call, reused when the next call asks for the same
        /// root and interval set.
        /// </summary>
        private List<ScaleDegreeInfo>? _scaleInfoDegreeCache;

        public ScaleService(
            IDatabaseService databaseService,
            ISeedDataService seedDataService,
            ISettingsService settingsService,
            IFavoriteScaleService favoriteScaleService,
            ITelemetryService telemetryService
        )
        {
            _databaseService = databaseService;
            _seedDataService = seedDataService;
            _settingsService = settingsService;
            _favoriteScaleService = favoriteScaleService;
            _telemetryService = telemetryService;
        }

        /// <summary>
        /// Returns every category, each with its scales ordered by Order. Categories without scales
        /// are kept, unlike the filtered variants below.
        /// </summary>
        public async Task<List<ScaleCategory>> GetScaleCategoriesWithScales()
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            // Select and ToList run eagerly here, so a FormatException from an unparseable row
            // surfaces inside this try.
            try
            {
                return _scaleCategoriesCache!
                    .Select(x => x.ToDomain(_scalesCache!
                        .Where(s => s.CategoryId == x.Id)
                        .Select(s => s.ToDomain())
                        .OrderBy(s => s.Order).ToList())
                    ).ToList();
            }
            catch (FormatException)
            {
                // Rewrites the cached rows that still hold the old interval format, drops the
                // scale cache, reloads it from the database and then builds the same result again.
                await MigrateScales(_scalesCache!);
                _scalesCache = null;
                await LoadScalesIntoCacheIfNeeded();

                return _scaleCategoriesCache!
                    .Select(x => x.ToDomain(_scalesCache!
                        .Where(s => s.CategoryId == x.Id)
                        .Select(s => s.ToDomain())
                        .OrderBy(s => s.Order).ToList())
                    ).ToList();
            }
        }

        /// <summary>
        /// Matches a case-insensitive substring of the scale name by lowering both sides, so an
        /// empty name matches every scale. Categories left with no matching scale are dropped.
        /// </summary>
        public async Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByName(string name)
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            return _scaleCategoriesCache!
                .Select(x => x.ToDomain(_scalesCache!
                        .Where(s => s.CategoryId == x.Id && s.Name.ToLower().Contains(name.ToLower()))
                        .Select(s => s.ToDomain())
                        .OrderBy(s => s.Order).ToList())
                    ).Where(x => x.Scales.Any()).ToList();
        }

        /// <summary>
        /// Keeps a scale only when each requested offset appears as a whole token in its
        /// IntervalOffsets string, whatever the token order. With no offsets given, All is true for
        /// every scale, so all scales are returned grouped by category.
        /// </summary>
        public async Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByIntervalOffsets(IEnumerable<IntervalOffset> intervalOffsets)
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            var serializedIntervalOffsetsRegexes = intervalOffsets.Select(x => new Regex(string.Format(SubstringAtStartEndOrBetwenSpacesRegex, x.Serialize()))).ToList();

            return _scaleCategoriesCache!
                .Select(x => x.ToDomain(_scalesCache!
                        .Where(s => s.CategoryId == x.Id && serializedIntervalOffsetsRegexes.All(r => r.IsMatch(s.IntervalOffsets)))
                        .Select(s => s.ToDomain())
                        .OrderBy(s => s.Order).ToList())
                    ).Where(x => x.Scales.Any()).ToList();
        }

        /// <summary>
        /// Same search as the offset variant, but it matches the Intervals column, which holds the
        /// enharmonic form written by the migrations rather than the plain offsets.
        /// </summary>
        public async Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByIntervals(IEnumerable<IntervalWithEnharmonic> intervals)
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            var serializedIntervalRegexes = intervals.Select(x => new Regex(string.Format(SubstringAtStartEndOrBetwenSpacesRegex, x.Serialize()))).ToList();

            return _scaleCategoriesCache!
                .Select(x => x.ToDomain(_scalesCache!
                        .Where(s => s.CategoryId == x.Id && serializedIntervalRegexes.All(r => r.IsMatch(s.Intervals)))
                        .Select(s => s.ToDomain())
                        .OrderBy(s => s.Order).ToList())
                    ).Where(x => x.Scales.Any()).ToList();
        }

        /// <summary>
        /// Finds scales that contain the given notes without knowing their root. Each given note is
        /// tried as the root, and a scale is kept for that root when every interval of the notes
        /// relative to it appears in the scale's IntervalOffsets. A scale can therefore appear
        /// several times in a category, once per matching root.
        /// </summary>
        public async Task<List<ScaleCategoryWithScalesWithRoot>> GetScaleCategoriesWithScalesByNoteOffsets(IEnumerable<NoteOffset> noteOffsets, bool canHaveMoreNotes)
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            // Regexes are built once per candidate root here, not once per scale inside the loop
            // below.
            var intervalsForRoots = noteOffsets
                .Select(root =>
                {
                    var intervals = root.GetNoteIntervalsRelatedToRoot(noteOffsets);
                    var intervalsRegexes = intervals.Select(x => new Regex(string.Format(SubstringAtStartEndOrBetwenSpacesRegex, x.Serialize()))).ToList();
                    return (root, intervals, intervalsRegexes);
                }).ToList();

            return _scaleCategoriesCache!
                .Select(x => new ScaleCategoryWithScalesWithRoot
                {
                    Category = x.ToDomain(null),
                    ScalesWithRoot = _scalesCache!
                        .Where(s => s.CategoryId == x.Id)
                        .SelectMany(s =>
                        {
                            var dbScale = s.ToDomain();

                            // When extra notes are not allowed, a scale is considered only if it
                            // has exactly as many intervals as the first root's interval list.
                            if (!canHaveMoreNotes && dbScale.Intervals.Count() != intervalsForRoots.First().intervals.Count())
                            {
                                return new List<ScaleInfoWithRoot>();
                            }

                            var result = new List<ScaleInfoWithRoot>();

                            foreach (var rootInterval in intervalsForRoots)
                            {
                                if (rootInterval.intervalsRegexes.All(r => r.IsMatch(s.IntervalOffsets)))
                                {
                                    result.Add(new ScaleInfoWithRoot
                                    {
                                        Root = rootInterval.root,
                                        Scale = dbScale,
                                    });
                                }
                            }

                            return result;
                        })
                        .OrderBy(s => s.Scale.Order)
                        .ToList()
                })
                .Where(x => x.ScalesWithRoot.Any())
                .ToList();
        }

        /// <summary>
        /// Looks in the scale cache first. If the cached row cannot be converted, only that row is
        /// migrated and the cache dropped, and control falls through to the database read, which
        /// then sees the rewritten row. A cache miss also reads from the database, and an unknown
        /// id returns null.
        /// </summary>
        public async Task<ScaleInfo?> GetScale(int id)
        {
            if (_scalesCache is not null)
            {
                var cachedScale = _scalesCache.FirstOrDefault(x => x.Id == id);
                if (cachedScale is not null)
                {
                    try
                    {
                        return cachedScale.ToDomain();
                    }
                    catch (FormatException)
                    {
                        await MigrateScales([cachedScale]);
                        _scalesCache = null;
                    }
                }
            }

            var scale = await _databaseService.Connection.FindAsync<Scale>(id);

            return scale?.ToDomain();
        }

        /// <summary>
        /// Same cache-then-database lookup as GetScale, keyed by SystemName, the key SeedAndMigrate
        /// uses to match re-seeded system scales whose ids change.
        /// </summary>
        public async Task<ScaleInfo?> GetScaleBySystemName(string systemName)
        {
            if (_scalesCache is not null)
            {
                var cachedScale = _scalesCache.FirstOrDefault(x => x.SystemName == systemName);
                if (cachedScale is not null)
                {
                    try
                    {
                        return cachedScale.ToDomain();
                    }
                    catch (FormatException)
                    {
                        await MigrateScales([cachedScale]);
                        _scalesCache = null;
                    }
                }
            }

            var scale = await _databaseService.Connection.FindAsync<Scale>(x => x.SystemName == systemName);

            return scale?.ToDomain();
        }

        /// <summary>
        /// Compares whole serialized strings, not tokens, and the migrations store offsets sorted
        /// ascending. When the cache is loaded, a miss there returns null without a database read.
        /// </summary>
        public async Task<ScaleInfo?> GetScaleByIntervals(IEnumerable<IntervalOffset> intervals)
        {
            var intervalOffsets = intervals.Serialize();

            if (_scalesCache is not null)
            {
                var scale = _scalesCache.FirstOrDefault(x => x.IntervalOffsets == intervalOffsets);

                return scale?.ToDomain();
            }

            var dbScale = await _databaseService.Connection.FindAsync<Scale>(x => x.IntervalOffsets == intervalOffsets);

            return dbScale?.ToDomain();
        }

        /// <summary>
        /// For each note of the scale built from rootNote and intervals, takes the scale's notes
        /// relative to that note. It lists every stored scale that fits inside them, smallest
        /// first, as its chords, and the first stored scale that matches them exactly as its mode.
        /// </summary>
        public async Task<IEnumerable<ScaleDegreeInfo>> GetScaleDegreesInfo(NoteOffset rootNote, IEnumerable<IntervalOffset> intervals)
        {
            if (!intervals.Any())
            {
                return new List<ScaleDegreeInfo>();
            }

            // The cached result is reused when it has the same first note, the same number of
            // intervals and every cached interval present in the request. Interval order is not
            // compared.
            if (_scaleInfoDegreeCache is not null &&
                _scaleInfoDegreeCache.First().Note == rootNote &&
                _scaleInfoDegreeCache.Count == intervals.Count() &&
                _scaleInfoDegreeCache.All(x => intervals.Contains(x.Interval)))
            {
                return _scaleInfoDegreeCache;
            }

            var notes = rootNote.GetIntervalNotes(intervals).ToList();
            // All scales in category order, then by Order within each category; this order decides
            // which scale becomes Mode when several match. This call can also trigger the
            // FormatException migration.
            var chords = (await GetScaleCategoriesWithScales()).SelectMany(x => x.Scales).ToList();

            var result = new List<ScaleDegreeInfo>();

            foreach (var note in notes)
            {
                // IndexOf maps the note back to the interval that produced it, because the notes
                // were built in the same order as the intervals.
                var scaleDegreeInfo = new ScaleDegreeInfo
                {
                    Interval = intervals.ElementAt(notes.IndexOf(note)),
                    Note = note,
                };

                // The whole note set re-expressed as intervals from this note, the basis for both
                // the chord and the mode matches.
                IEnumerable<IntervalOffset> scaleDegreeIntervals = note.GetNoteIntervalsRelatedToRoot(notes);

                // A scale counts as a chord of this degree when it has at least one offset and all
                // its offsets fall within the degree's intervals. Scales with no offsets are
                // excluded, because All would be true for them.
                scaleDegreeInfo.Chords = chords
                    .Where(chord => chord.IntervalOffsets.Count() > 0 && chord.IntervalOffsets.All(x => scaleDegreeIntervals.Contains(x)))
                    .OrderBy(x => x.IntervalOffsets.Count())
                    .Select(chord =>
                        new ScaleStartingOnParentInterval
                        {
                            ParentInterval = intervals.ElementAt(notes.IndexOf(note)),
                            Scale = chord
                        }
                    ).ToList();

                // Mode needs equal size as well as containment, which means the same interval set.
                // It is null when no stored scale matches.
                scaleDegreeInfo.Mode = chords.FirstOrDefault(x =>
                    x.IntervalOffsets.All(i => scaleDegreeIntervals.Contains(i)) &&
                    x.IntervalOffsets.Count() == scaleDegreeIntervals.Count()
                );

                result.Add(scaleDegreeInfo);
            }

            _scaleInfoDegreeCache = result;

            return result;
        }

        /// <summary>
        /// Appends the scale at the end of the CUSTOM category. With custom orders 0, 1 and 4 the
        /// new order is 5, and an empty category starts at 0. The CUSTOM category is created by
        /// SeedAndMigrate, which must have run first.
        /// </summary>
        public async Task AddScaleIntoCustomCategory(ScaleInfo scale)
        {
            await LoadScaleCategoriesIntoCacheIfNeeded();
            await LoadScalesIntoCacheIfNeeded();

            var customScaleCategory = _scaleCategoriesCache!.FirstOrDefault(x => x.SystemName == "CUSTOM")!;

            var customCategoryScales = _scalesCache!
                .Where(x => x.CategoryId == customScaleCategory.Id)
                .ToList();

            var order = customCategoryScales.Any() ? customCategoryScales.Max(x => x.Order) + 1 : 0;

            var dbScale = scale.ToDB();
            dbScale.Order = order;
            dbScale.CategoryId = customScaleCategory.Id;

            await _databaseService.Connection.InsertAsync(dbScale);

            // The insert assigned the new row id to dbScale, and it is copied back so the caller's
            // object refers to the stored row.
            scale.Id = dbScale.Id;

            // Drops all three caches so the next read sees the new scale.
            ClearCache();
        }

        /// <summary>
        /// Writes the converted scale over the row with the same id, then drops the caches.
        /// </summary>
        public async Task UpdateScale(ScaleInfo scale)
        {
            var dbScale = scale.ToDB();

            await _databaseService.Connection.UpdateAsync(dbScale);

            ClearCache();
        }

        public async Task DeleteScale(int id)
        {
            await _databaseService.Connection.DeleteAsync<Scale>(id);

            ClearCache();
        }

        /// <summary>
        /// Returns the favorited scales ordered by each favorite's Order, not by the scale's own
        /// Order, which is overwritten on the returned objects.
        /// </summary>
        public async Task<List<ScaleInfo>> GetFavoriteScales()
        {
            await LoadScalesIntoCacheIfNeeded();

            var favoriteScales = (await _favoriteScaleService.GetAll()).ToList();

            // The early return skips the conversion, and any migration, when nothing is favorited.
            if (!favoriteScales.Any())
            {
                return new List<ScaleInfo>();
            }

            List<ScaleInfo>? result;
            try
            {
                result = _scalesCache!
                    .Where(x => favoriteScales.Any(f => f.ScaleId == x.Id))
                    .Select(x => x.ToDomain())
                    .ToList();
            }
            catch (FormatException)
            {
                // Same recovery as in GetScaleCategoriesWithScales: migrate the cached rows,
                // reload, then convert again.
                await MigrateScales(_scalesCache!);
                _scalesCache = null;
                await LoadScalesIntoCacheIfNeeded();

                result = _scalesCache!
                    .Where(x => favoriteScales.Any(f => f.ScaleId == x.Id))
                    .Select(x => x.ToDomain())
                    .ToList();
            }

            // Each scale's domain Order is replaced by its favorite's Order, so favorites with
            // orders 2 and 0 come back with the second one first.
            result.ForEach(x =>
            {
                var favoriteScale = favoriteScales.First(f => f.ScaleId == x.Id);
                x.Order = favoriteScale.Order;
            });

            return result.OrderBy(x => x.Order).ToList();
        }

        /// <summary>
        /// Rebuilds the system categories and scales from seed data inside one transaction. System
        /// rows are deleted and inserted again, so they get new ids. Everything that stored an old
        /// system id is mapped to the new id through SystemName: the selected scale, the
        /// highlighted chord, the trainer scale, favorites and custom pattern groups. Custom
        /// categories and their scales are kept and only have their intervals converted.
        /// </summary>
        public async Task SeedAndMigrate()
        {
            // New ids found during the transaction, applied to settings only after it completes.
            int? migratedSelectedSystemScaleId = null;
            int? migratedSelectedSystemHighlightedChordId = null;
            int? migratedTrainerScaleId = null;

            await _databaseService.Connection.RunInTransactionAsync(connection =>
            {
                var existingScaleCategories = connection.Table<DbScaleCategory>().ToList();
                var systemScaleCategories = existingScaleCategories.Where(x => x.IsSystem).ToList();
                var customScaleCategories = existingScaleCategories.Where(x => !x.IsSystem).ToList();

                var existingScales = connection.Table<Scale>().ToList();


                // Custom scales are converted once, guarded by IsIntervalsMigrated. System scales
                // are not converted because they are replaced below.
                var customScalesToMigrate = existingScales.Where(x => customScaleCategories.Any(c => c.Id == x.CategoryId) && !x.IsIntervalsMigrated).ToList();
                MigrateCustomScalesIntervals(connection, customScalesToMigrate);

                var systemScales = existingScales.Where(x => systemScaleCategories.Any(c => c.Id == x.CategoryId)).ToList();

                // A setting that points at a system scale is cleared now, because that row is
                // about to be deleted. The matching new id is written back after the transaction
                // if a seed scale has the same SystemName. A setting that points at a custom scale
                // is left alone.
                var selectedSystemScale = systemScales.FirstOrDefault(x => x.Id == _settingsService.SelectedScaleId);
                if (selectedSystemScale is not null)
                {
                    _settingsService.SelectedScaleId = 0;
                }

                var highlightedSystemChord = systemScales.FirstOrDefault(x => x.Id == _settingsService.HighlightedChordId);
                if (highlightedSystemChord is not null)
                {
                    _settingsService.HighlightedChordId = 0;
                }

                var trainerScale = systemScales.FirstOrDefault(x => x.Id == _settingsService.TrainerScaleId);
                if (trainerScale is not null)
                {
                    _settingsService.TrainerScaleId = 0;
                }

                // Keeps only favorites of system scales. favoriteScales ends up null when there
                // are no favorites or none points at a system scale. Otherwise
                // favoriteSystemScales is non-null and non-empty, which the loop below relies on.
                var favoriteScales = connection.Table<FavoriteScale>().ToList();
                var favoriteSystemScales = favoriteScales.Any() ?
                    systemScales.Where(x => favoriteScales.Any(f => f.ScaleId == x.Id)).ToList() :
                    null;
                favoriteScales = favoriteSystemScales is not null && favoriteSystemScales.Any() ?
                    favoriteScales.Where(x => favoriteSystemScales.Any(s => s.Id == x.ScaleId)).ToList() :
                    null;


                // Deletion happens only after every old id and SystemName has been captured above.
                systemScales.ForEach(x => connection.Delete(x));
                systemScaleCategories.ForEach(x => connection.Delete(x));


                var categoriesScales = new List<List<Scale>>();

                _seedDataService.ScaleCategories.ForEach(category =>
                {
                    var dbCategory = category.ToDB();

                    connection.Insert(dbCategory);

                    // order restarts at 0 in each category, and ToList runs the projection at
                    // once, so three seed scales get 0, 1 and 2.
                    var order = 0;
                    var scales = category.Scales.Select(x =>
                    {
                        var scale = x.ToDB();
                        scale.CategoryId = dbCategory.Id;
                        scale.Order = order++;
                        return scale;
                    }).ToList();

                    categoriesScales.Add(scales);

                    // The insert fills in the Id of each scale object, which the SystemName
                    // lookups below read.
                    connection.InsertAll(scales, runInTransaction: true);

                    // Each seed category is searched in turn, so if a SystemName occurred in more
                    // than one category, the id from the later category is kept.
                    if (selectedSystemScale is not null)
                    {
                        var migratedSelectedSystemScale = scales.FirstOrDefault(x => x.SystemName == selectedSystemScale.SystemName);

                        if (migratedSelectedSystemScale is not null)
                        {
                            migratedSelectedSystemScaleId = migratedSelectedSystemScale.Id;
                        }
                    }

                    if (highlightedSystemChord is not null)
                    {
                        var migratedHighlightedSystemChord = scales.FirstOrDefault(x => x.SystemName == highlightedSystemChord.SystemName);

                        if (migratedHighlightedSystemChord is not null)
                        {
                            migratedSelectedSystemHighlightedChordId = migratedHighlightedSystemChord.Id;
                        }
                    }

                    if (trainerScale is not null)
                    {
                        var migratedTrainerScale = scales.FirstOrDefault(x => x.SystemName == trainerScale.SystemName);

                        if (migratedTrainerScale is not null)
                        {
                            migratedTrainerScaleId = migratedTrainerScale.Id;
                        }
                    }

                    // Repoints each favorite of an old system scale to the new scale with the same
                    // SystemName. A favorite whose SystemName is not found in this category is not
                    // updated here.
                    if (favoriteScales is not null)
                    {
                        foreach (var favoriteSystemScale in favoriteSystemScales!)
                        {
                            var migratedSystemScale = scales.FirstOrDefault(x => x.SystemName == favoriteSystemScale.SystemName);

                            if (migratedSystemScale is not null)
                            {
                                var favoriteScale = favoriteScales.First(x => x.ScaleId == favoriteSystemScale.Id);
                                favoriteScale.ScaleId = migratedSystemScale.Id;
                                connection.Update(favoriteScale);
                            }
                        }
                    }
                });

                // Created only when missing. AddScaleIntoCustomCategory looks this category up by
                // its SystemName.
                if (!existingScaleCategories.Any(x => x.SystemName == "CUSTOM"))
                {
                    connection.Insert(new DbScaleCategory
                    {
                        Name = "Custom",
                        SystemName = "CUSTOM"
                    });
                }

                // migrate system scale ids in custom pattern groups
                UpdateSystemScaleIdsForPatternGroups(connection, systemScales, categoriesScales);
            });

            // Applied after the transaction has completed, so the settings point at ids that were
            // inserted.
            if (migratedSelectedSystemScaleId.HasValue)
            {
                _settingsService.SelectedScaleId = migratedSelectedSystemScaleId.Value;
            }

            if (migratedSelectedSystemHighlightedChordId.HasValue)
            {
                _settingsService.HighlightedChordId = migratedSelectedSystemHighlightedChordId.Value;
            }

            if (migratedTrainerScaleId.HasValue)
            {
                _settingsService.TrainerScaleId = migratedTrainerScaleId.Value;
            }

            // A highlighted chord is kept only while a scale is selected. When the selected scale
            // was cleared and not remapped, the chord setting is cleared too.
            if (_settingsService.SelectedScaleId == 0)
            {
                _settingsService.HighlightedChordId = 0;
            }

            _settingsService.ScalesMigrated = true;
        }

        /// <summary>
        /// Called after each single-scale write, so the next read reloads from the database.
        /// </summary>
        public void ClearCache()
        {
            _scaleCategoriesCache = null;
            _scalesCache = null;
            _scaleInfoDegreeCache = null;
        }

        /// <summary>
        /// Reads the whole scale table once. Later calls return at once until ClearCache or a
        /// migration path sets the cache to null.
        /// </summary>
        public async Task LoadScalesIntoCacheIfNeeded()
        {
            if (_scalesCache is null)
            {
                _scalesCache = await _databaseService.Connection.Table<Scale>().ToListAsync();
            }
        }

        public async Task LoadScaleCategoriesIntoCacheIfNeeded()
        {
            if (_scaleCategoriesCache is null)
            {
                _scaleCategoriesCache = await _databaseService.Connection.Table<DbScaleCategory>().ToListAsync();
            }
        }

        /// <summary>
        /// Converts scales still stored in the older JSON array form: Intervals becomes the
        /// enharmonic form, IntervalOffsets the sorted offsets, and each changed row is written
        /// back. A row is rewritten when it is not flagged as migrated, or when its Intervals still
        /// starts with "[" even though it is flagged. The passed objects are changed too, and
        /// callers then discard them by clearing the cache.
        /// </summary>
        private async Task MigrateScales(IEnumerable<Scale> scales)
        {
            // An error is reported to telemetry before converting: with the single scale's
            // details, or a generic message for a batch.
            if (scales.Count() == 1)
            {
                var scale = scales.First();
                _telemetryService.TrackError(new Exception($"Scale migration was being fixed", new Exception($"Tuning: n {scale.Name} sn {scale.SystemName} nm {scale.IsIntervalsMigrated} strn {scale.Intervals}")));
            }
            else
            {
                _telemetryService.TrackError(new Exception($"Scale migration was being fixed for array of tunings"));
            }

            foreach (var scale in scales)
            {
                if (!scale.IsIntervalsMigrated || scale.Intervals is not null && scale.Intervals.StartsWith("["))
                {
                    var intervals = scale.Intervals.FromJson<IEnumerable<IntervalOffset>>();
                    scale.Intervals = intervals.Select(x => x.ToIntervalWithEnharmonic()).Serialize();
                    scale.IntervalOffsets = intervals.OrderBy(x => x).Serialize();
                    scale.IsIntervalsMigrated = true;

                    await _databaseService.Connection.UpdateAsync(scale);
                }
            }
        }

        /// <summary>
        /// Same conversion as MigrateScales, but synchronous on the transaction's connection, with
        /// no telemetry, and applied to every row the caller passes without checking its format.
        /// </summary>
        private void MigrateCustomScalesIntervals(SQLite.SQLiteConnection connection, List<Scale> customScalesToMigrate)
        {
            foreach (var scale in customScalesToMigrate)
            {
                var intervals = scale.Intervals.FromJson<IEnumerable<IntervalOffset>>();
                scale.Intervals = intervals.Select(x => x.ToIntervalWithEnharmonic()).Serialize();
                scale.IntervalOffsets = intervals.OrderBy(x => x).Serialize();
                scale.IsIntervalsMigrated = true;

                connection.Update(scale);
            }
        }

        /// <summary>
        /// Custom pattern groups store a scale id. Groups that point at a deleted system scale are
        /// moved to the new seed scale with the same SystemName, searched category by category and
        /// taking the first match. If none exists, the group and its patterns are deleted. Groups
        /// that point at other scales are untouched.
        /// </summary>
        private void UpdateSystemScaleIdsForPatternGroups(SQLite.SQLiteConnection connection, List<Scale> oldSystemScales, List<List<Scale>> newSystemScalesCategories)
        {
            var customPatternGroups = connection.Table<FretboardPatternGroup>().Where(x => !x.IsSystem).ToList();

            foreach (var customPatternGroup in customPatternGroups)
            {
                // get previous ID of old scale
                var oldSystemScale = oldSystemScales.FirstOrDefault(x => x.Id == customPatternGroup.ScaleId);

                if (oldSystemScale is not null)
                {
                    // get ID of new scale which has the same system name.
                    Scale? newSystemScale = null;
                    foreach (var newSystemScalesCategory in newSystemScalesCategories)
                    {
                        foreach (var oldScale in newSystemScalesCategory)
                        {
                            if (oldScale.SystemName == oldSystemScale.SystemName)
                            {
                                newSystemScale = oldScale;
                                break;
                            }
                        }
                        if (newSystemScale is not null)
                        {
                            break;
                        }
                    }

                    if (newSystemScale is not null)
                    {
                        // set new ID in custom pattern group
                        customPatternGroup.ScaleId = newSystemScale.Id;

                        connection.Update(customPatternGroup);
                    }
                    else
                    {
                        // no new scale has the given system name:
                        // remove the pattern group and the patterns related to it.
                        connection
                            .Table<FretboardPattern>()
                            .Where(x => x.GroupId == customPatternGroup.Id)
                            .ForEach(x => connection.Delete(x));

                        connection.Delete(customPatternGroup);
                    }
                }
            }
        }
    }
}
