/*
 * Stores the user's favorite scales in SQLite, converting between database and domain models, and
 * keeps the whole table in a lazily loaded cache. Reads fill the cache on first use. Every write
 * clears it, so the next read reloads from the database.
 */
using GuitarFretboard.Extensions;
using GuitarFretboard.Models;
using GuitarFretboard.Models.Database;
using SQLite;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace GuitarFretboard.Services
{
    class FavoriteScaleService : IFavoriteScaleService
    {
        private readonly IDatabaseService _databaseService;

        private IEnumerable<Models.Database.FavoriteScale> _favoriteScalesCache;

        public FavoriteScaleService(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public async Task<IEnumerable<Models.FavoriteScale>> GetAll()
        {
            await LoadIntoCacheIfNeeded();

            return _favoriteScalesCache.Select(x => x.ToDomain()).ToList();
        }

        public async Task Add(Models.FavoriteScale favoriteScale)
        {
            await LoadIntoCacheIfNeeded();

            // A new favorite goes after the highest existing order, not after the count: orders 0,
            // 1 and 4 give 5, and an empty table gives 0.
            var nextOrderID = _favoriteScalesCache.Any() ? _favoriteScalesCache.Max(x => x.Order) + 1 : 0;

            var dbFavoriteScale = favoriteScale.ToDB();
            dbFavoriteScale.Order = nextOrderID;

            await _databaseService.Connection.InsertAsync(dbFavoriteScale);

            // The Id is read from the database model after the insert and copied back, so the
            // caller's object can later be updated or deleted.
            favoriteScale.Id = dbFavoriteScale.Id;
            favoriteScale.Order = nextOrderID;
            ClearCache();
        }

        public async Task Update(Models.FavoriteScale favoriteScale)
        {
            await _databaseService.Connection.UpdateAsync(favoriteScale.ToDB());

            ClearCache();
        }

        public async Task Delete(int id)
        {
            await _databaseService.Connection.DeleteAsync<Models.Database.FavoriteScale>(id);

            ClearCache();
        }

        public void ClearCache()
        {
            _favoriteScalesCache = null;
        }

        public async Task LoadIntoCacheIfNeeded()
        {
            if (_favoriteScalesCache == null)
            {
                _favoriteScalesCache = await _databaseService.Connection.Table<Models.Database.FavoriteScale>().ToListAsync();
            }
        }
    }
}
