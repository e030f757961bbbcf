using GuitarFretboard.Models.Database;
using SQLite;
using System.IO;
using System.Threading.Tasks;

namespace GuitarFretboard.Services
{
    public class DatabaseService : IDatabaseService
    {
        /// <summary>
        /// Fixed file name in the app data directory, shared by Initialize, DatabaseFileExists and
        /// Remove.
        /// </summary>
        public static string DatabasePath = Path.Combine(Microsoft.Maui.Storage.FileSystem.AppDataDirectory, "database.db");

        /// <summary>
        /// Connection to the database with async operations
        /// </summary>
        public SQLiteAsyncConnection Connection { get; private set; }

        /// <summary>
        /// Return information if database file exists
        /// </summary>
        /// <returns>True if file exists, false otherwise</returns>
        public bool DatabaseFileExists()
        {
            return File.Exists(DatabasePath);
        }

        /// <summary>
        /// Initialize database connection
        /// </summary>
        public async Task Initialize()
        {
            // A second call (after a restore) reopens the file, so the old connection is closed first.
            if (Connection != null)
                await Connection.CloseAsync();

            // Connection stays null until this runs, so every service that uses Connection
            // requires Initialize to have completed first.
            Connection = new SQLiteAsyncConnection(DatabasePath, storeDateTimeAsTicks: true);

            // CreateTableAsync creates a missing table and adds new columns to an existing one, so
            // running this on every start keeps old databases current.
            await Connection.CreateTableAsync<Scale>();

            await Connection.CreateTableAsync<ScaleCategory>();

            await Connection.CreateTableAsync<Tuning>();

            await Connection.CreateTableAsync<TuningCategory>();

            await Connection.CreateTableAsync<ScalePalette>();

            await Connection.CreateTableAsync<FretboardPalette>();

            await Connection.CreateTableAsync<FocusSelection>();

            await Connection.CreateTableAsync<FavoriteScale>();

            await Connection.CreateTableAsync<FretboardPatternGroup>();

            await Connection.CreateTableAsync<FretboardPattern>();
        }

        /// <summary>
        /// Delete database file
        /// </summary>
        public void Remove()
        {
            // Does not close or clear Connection; a connection opened before the delete still
            // points at the removed file.
            File.Delete(DatabasePath);
        }
    }
}
