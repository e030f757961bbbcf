/*
 * Stores favorite scales with add, update, delete by id and read-all, and keeps a cache that can
 * be cleared or filled on demand.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IFavoriteScaleService
{
    Task<IEnumerable<FavoriteScale>> GetAll();
    Task Add(FavoriteScale favoriteScale);
    Task Update(FavoriteScale favoriteScale);
    Task Delete(int id);

    void ClearCache();
    Task LoadIntoCacheIfNeeded();
}
