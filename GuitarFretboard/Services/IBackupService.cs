/*
 * Backs up and restores data, each call reporting success as a bool.
 */
namespace GuitarFretboard.Services;

public interface IBackupService
{
    Task<bool> Backup();
    Task<bool> Restore();
}
