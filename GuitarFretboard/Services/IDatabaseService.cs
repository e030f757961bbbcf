/*
 * Exposes an async SQLite connection plus initialization, file-existence check and removal.
 */
using SQLite;

namespace GuitarFretboard.Services;

internal interface IDatabaseService
{
    SQLiteAsyncConnection Connection { get; }

    Task Initialize();
    bool DatabaseFileExists();
    void Remove();
}
