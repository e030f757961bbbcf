/*
 * Declares the asynchronous tuning store: categories, lookups by id or system name, add into a
 * custom category, update, delete, cache loading and seeding, with ClearCache the only synchronous
 * member.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services
{
    internal interface ITuningService
    {
        Task<IEnumerable<TuningCategory>> GetTuningCategoriesWithScales();

        Task<Tuning> GetTuning(int id);

        Task<Tuning> GetTuningBySystemName(string systemName);

        Task AddTuningIntoCustomCategory(Tuning tuning);

        Task UpdateTuning(Tuning tuning);

        Task DeleteTuning(int id);

        void ClearCache();

        Task LoadTuningsIntoCacheIfNeeded();

        Task LoadTuningCategoriesIntoCacheIfNeeded();

        Task SeedAndMigrate();
    }
}
