/*
 * Declares the asynchronous scale store. It covers category-and-scale queries filtered by name,
 * interval offsets, exact intervals or note offsets, and single-scale lookups by id, system name
 * or intervals. It also covers edits, favorites, degree info, seeding and cache loading, with
 * ClearCache the only member that returns no task.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal interface IScaleService
    {
        Task<List<ScaleCategory>> GetScaleCategoriesWithScales();

        Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByName(string name);

        Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByIntervalOffsets(IEnumerable<IntervalOffset> intervalOffsets);

        Task<List<ScaleCategory>> GetScaleCategoriesWithScalesByIntervals(IEnumerable<IntervalWithEnharmonic> interval);

        /// <summary>
        /// Unlike the other searches, yields categories of scales with a root, and a flag allows
        /// matches holding more notes than given.
        /// </summary>
        Task<List<ScaleCategoryWithScalesWithRoot>> GetScaleCategoriesWithScalesByNoteOffsets(IEnumerable<NoteOffset> noteOffsets, bool canHaveMoreNotes);

        Task<ScaleInfo> GetScale(int id);

        Task<ScaleInfo> GetScaleBySystemName(string systemName);

        Task<ScaleInfo> GetScaleByIntervals(IEnumerable<IntervalOffset> intervals);

        Task DeleteScale(int id);

        Task AddScaleIntoCustomCategory(ScaleInfo scale);

        Task UpdateScale(ScaleInfo scale);

        Task<IEnumerable<ScaleDegreeInfo>> GetScaleDegreesInfo(NoteOffset rootNote, IEnumerable<IntervalOffset> intervals);

        Task<List<ScaleInfo>> GetFavoriteScales();

        Task SeedAndMigrate();

        void ClearCache();

        Task LoadScalesIntoCacheIfNeeded();

        Task LoadScaleCategoriesIntoCacheIfNeeded();
    }
}
