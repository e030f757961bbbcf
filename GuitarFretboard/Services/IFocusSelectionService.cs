/*
 * Stores focus selections with add, get, update, delete and read-all. It also offers a cache reset
 * and a Migrate step, and exposes a Version for the last change that needs migrating. Add returns
 * an int.
 */
using GuitarFretboard.Models;

namespace GuitarFretboard.Services;

internal interface IFocusSelectionService
{
    Version LastChangeToMigrateVersion { get; }

    Task<int> Add(FocusSelection focusSelection);
    Task Update(FocusSelection focusSelection);
    Task<IEnumerable<FocusSelection>> GetAll();
    Task Delete(int id);
    Task<FocusSelection> Get(int id);
    void ClearCache();
    Task Migrate();
}
